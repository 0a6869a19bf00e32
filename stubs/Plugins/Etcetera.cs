// Stand-in for the Android utility plug-in's photo chooser and gallery: the camera and the album hand
// back the image file that the host names (EtceteraAndroid.ChosenImagePath, stand-in only) about a
// second later, as the chooser would after the user picks, raising the manager's succeeded event with
// the path, or its cancelled event when no file is named. saveImageToGallery copies a file into the
// gallery folder, Application.persistentDataPath/Gallery.
using System;
using System.IO;
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>Stand-in only: how long the chooser takes to answer, in game seconds.</summary>
	private const float ChooserDelay = 1f;

	/// <summary>Stand-in only: the image file the camera or album hands back next (null = the user cancels).</summary>
	public static string ChosenImagePath { get; set; }

	public static void promptToTakePhoto(string name)
	{
		Choose(true);
	}

	public static void promptForPictureFromAlbum(string name)
	{
		Choose(false);
	}

	/// <summary>The image file as a texture, or null when it cannot be read.</summary>
	public static Texture2D textureFromFileAtPath(string filePath)
	{
		if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return null;
		Texture2D texture = new Texture2D(2, 2);
		return texture.LoadImage(File.ReadAllBytes(filePath)) ? texture : null;
	}

	/// <summary>Copies the file into the gallery under the title, numbering it when the name is taken.</summary>
	public static bool saveImageToGallery(string pathToPhoto, string title)
	{
		if (!File.Exists(pathToPhoto)) return false;
		string destination = DeviceGallery.NewFilePath(title);
		File.Copy(pathToPhoto, destination);
		Debug.Log("[Gallery] saved " + destination);
		return true;
	}

	private static void Choose(bool camera)
	{
		string path = ChosenImagePath;
		PluginRunner.Later(ChooserDelay, () =>
		{
			if (!string.IsNullOrEmpty(path) && File.Exists(path)) EtceteraAndroidManager.RaiseChosen(camera, path);
			else EtceteraAndroidManager.RaiseCancelled(camera);
		});
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> photoChooserSucceededEvent;
	public static event Action photoChooserCancelledEvent;
	public static event Action<string> albumChooserSucceededEvent;
	public static event Action albumChooserCancelledEvent;

	internal static void RaiseChosen(bool camera, string path)
	{
		Action<string> handler = camera ? photoChooserSucceededEvent : albumChooserSucceededEvent;
		if (handler != null) handler(path);
	}

	internal static void RaiseCancelled(bool camera)
	{
		Action handler = camera ? photoChooserCancelledEvent : albumChooserCancelledEvent;
		if (handler != null) handler();
	}
}
