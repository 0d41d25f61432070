/*
 * Defines three enum values, numbered 0 to 2 by declaration order.
 */
namespace IButtonClassLib
{
	public enum IButtonManufacturers
	{
		BlitzKasse,
		JarlTech1300B,
		TMR900
	}
}
