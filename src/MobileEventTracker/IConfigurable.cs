/*
 * Implementers expose a read-write Configuration property through this interface.
 */
namespace MobileEventTracker
{
	public interface IConfigurable
	{
		Configuration Configuration { get; set; }
	}
}
