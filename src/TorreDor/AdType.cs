/*
 * Ad config ids (the adid of an adconfig entry). The energy popup's video ad is id 2, the one whose
 * times the user keeps in lastVedioAdDateTime_2 and lastVedioAdTimes_2.
 */
namespace TorreDor
{
    public static class AdType
    {
        public const int AddEnergyType = 2;
    }
}
