/*
 * Orders tree nodes so that every directory comes before every file, and sorts by name within each
 * group, ignoring case under the current culture.
 */
using System.Collections.Generic;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper
{
	public class TreeFileComparer : IComparer<StoreTreeFile>
	{
		public int Compare(StoreTreeFile x, StoreTreeFile y)
		{
			// Example: directory "Zeta" against file "alpha" gives -1, so "Zeta" sorts first,
			// while files "b.txt" and "A.txt" give a positive value.
			StoreTreeDirectory std1 = x as StoreTreeDirectory;
			StoreTreeDirectory std2 = y as StoreTreeDirectory;

			int nValue;
			if (std1 != null)
			{
				if (std2 != null)
					nValue = string.Compare(x.Name, y.Name, System.StringComparison.CurrentCultureIgnoreCase);
				else
					nValue = -1;
			}
			else
			{
				if (std2 != null)
					nValue = +1;
				else
					nValue = string.Compare(x.Name, y.Name, System.StringComparison.CurrentCultureIgnoreCase);
			}

			return nValue;
		}
	}
}
