using System.IO;

public static class FileInfoExtensions {
	/// <summary>
	/// Convert path of FileInfo to universal path. (removed backslashes "\\")
	/// </summary>
	public static string ToPathString (this FileInfo fileInfo) {
		// Same separator normalisation as DirectoryInfo.ToPathString.
		return fileInfo.FullName.Replace("\\", "/");
	}
}
