/*
 * Turns a FileRecord into a tree node: a StoreTreeDirectory, which starts with a placeholder
 * child, for directories, or a plain StoreTreeFile otherwise.
 */
using DataApp.Shared.Engine.DataLocation.Container.Model;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper
{
	public static class TreeFileMapper
	{
		public static StoreTreeFile ToTreeFile(this FileRecord fileRecord)
		{
			StoreTreeFile fileRet;
			if (fileRecord.IsDirectory())
				fileRet = new StoreTreeDirectory(fileRecord);
			else
				fileRet = new StoreTreeFile(fileRecord);

			return fileRet;
		}
	}
}
