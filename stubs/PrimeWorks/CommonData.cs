// Stand-in for the host program's data types (PrimeWorks.CommonData); not the real library.
namespace PrimeWorks.CommonData
{
	public class PWObject
	{
	}
}
