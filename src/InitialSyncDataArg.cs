/*
 * Event argument type with no fields of its own, derived from BaseEventArg.
 */
using calmefen.Base;

public class InitialSyncDataArg : BaseEventArg {
}
