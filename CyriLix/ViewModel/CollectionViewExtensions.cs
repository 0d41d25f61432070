using System.ComponentModel;

namespace CyriLix.ViewModel
{
	public static class CollectionViewExtensions
	{
		/// <summary>
		/// true, wenn die Ansicht (nach ihrem Filter) mindestens ein Element zeigt, z. B. der Warenkorb der Verkaufsseite.
		/// </summary>
		public static bool Any(this ICollectionView view)
		{
			return !view.IsEmpty;
		}
	}
}
