/*
 * Holds spread flags and a moves-without-spread counter; Reset clears all three after injection
 * through PostConstruct.
 */
namespace TorreDor
{
	public class ViralSpread : IViralSpread
	{
		public bool isSpreading { get; set; }

		public int movesWithoutSpread { get; set; }
		
		public bool isSpiderSpreading { get; set; }
		
		[PostConstruct]
		public void Reset()
		{
			isSpreading = false;
			movesWithoutSpread = 0;
			isSpiderSpreading = false;
		}
	}
}
