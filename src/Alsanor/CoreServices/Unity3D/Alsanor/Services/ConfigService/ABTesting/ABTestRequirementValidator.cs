/*
 * Delegate that decides whether one ABTestRequirement is met, returning true or false.
 */
namespace Alsanor.CoreServices.Unity3D.Alsanor.Services.ConfigService.ABTesting
{
	public delegate bool ABTestRequirementValidator(ABTestRequirement r);
}
