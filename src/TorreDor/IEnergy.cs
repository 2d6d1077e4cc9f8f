/*
 * Energy data with a read-only maximum and a settable current package.
 */
namespace TorreDor
{
	public interface IEnergy
	{
		int maxEnergy { get; }
		EnergyPackage currentPackage { get; set; }
	}
}
