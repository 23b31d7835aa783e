namespace Fendavio
{
	public static partial class Utl
	{
	}
}
