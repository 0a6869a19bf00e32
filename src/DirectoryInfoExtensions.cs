using System.IO;

public static class DirectoryInfoExtensions {
	/// <summary>
	/// Convert path of DirectoryInfo to universal path. (removed backslashes "\\")
	/// </summary>
	public static string ToPathString (this DirectoryInfo directoryInfo) {
		// Backslashes become forward slashes, e.g. "C:\a\b" gives "C:/a/b".
		return directoryInfo.FullName.Replace("\\", "/");	
	}

	/// <summary>
	/// Get FileInfo of file in DirectoryInfo directory
	/// </summary>
	public static FileInfo GetFileInfo (this DirectoryInfo directoryInfo, string fileName) {
		// Null or empty names give null rather than a FileInfo for the directory itself.
		if (string.IsNullOrEmpty(fileName)) {
			return null;
		}
		// A rooted fileName makes Path.Combine ignore the directory part.
		return new FileInfo(Path.Combine(directoryInfo.FullName, fileName));
	}
}
