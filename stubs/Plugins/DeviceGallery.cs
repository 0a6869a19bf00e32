// Stand-in only (no plug-in API): the device's photo and video gallery, a folder under the data folder,
// shared by the photo chooser's saveImageToGallery and the video recorders.
using System.IO;
using UnityEngine;

/// <summary>Stand-in only: the device's photo and video gallery, a folder under the data folder.</summary>
public static class DeviceGallery
{
	public static string FolderPath
	{
		get { return Path.Combine(Application.persistentDataPath, "Gallery"); }
	}

	/// <summary>A free path in the gallery for the file name, numbered ("name (2).png") when the name is taken.</summary>
	internal static string NewFilePath(string fileName)
	{
		Directory.CreateDirectory(FolderPath);
		string path = Path.Combine(FolderPath, fileName);
		for (int i = 2; File.Exists(path); i++)
		{
			path = Path.Combine(FolderPath, string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(fileName), i, Path.GetExtension(fileName)));
		}
		return path;
	}
}
