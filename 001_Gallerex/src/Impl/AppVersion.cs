/*
 * Plain holder of two version ints, one optional int and a URL.
 */
namespace Gallerex.Impl
{

public struct AppVersion
{
	public int latest;
	public int must;
	public int? examination;
	public string marketURL;
}
}
