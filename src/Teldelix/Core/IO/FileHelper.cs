namespace Teldelix.Core.IO
{
	public static class FileHelper
	{
		/// <summary>
		/// Joins Resources path parts with '/', e.g. ("Common", "Chart/", "Stickers") gives
		/// "Common/Chart/Stickers"; empty parts are skipped.
		/// </summary>
		public static string PathCombine(params string[] paths)
		{
			string result = string.Empty;
			for (int i = 0; i < paths.Length; i++)
			{
				if (string.IsNullOrEmpty(paths[i]))
					continue;

				result = result.Length == 0 ? paths[i] : result.TrimEnd('/') + "/" + paths[i].TrimStart('/');
			}
			return result;
		}
	}
}
