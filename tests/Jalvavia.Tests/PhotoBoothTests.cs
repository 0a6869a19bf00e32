using System;
using System.IO;
using Teldelix.Jalvavia;
using Teldelix.Jalvavia.Managers;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class PhotoBoothTests : BookTestBase
	{
		private static readonly Guid FoxMask = new Guid("c0150001-0000-4000-8000-000000000000");

		private const string Carousel = "PhotoGameUI/Carousel/Panel/Grid/";

		[Fact]
		public void APhotoFromTheCameraOrAlbumTakesStickersAndASnapshotAndCanBeChanged()
		{
			Boot();
			AppManager.UnlockItem(FoxMask);
			Tap("MainMenuUI/ScrollView/Grid/Meadow(Clone)/PhotoScene");

			// A denied camera explains how to allow it and leaves the choice open.
			Native.CameraAccessDenied = true;
			Tap("PhotoMapUI/TakePhoto");
			Native.CameraAccessDenied = false;
			Assert.Equal("Camera Access", Label("MessageDialogUI/Title"));
			Tap("MessageDialogUI/Close");

			// A file that is no picture leaves the choice open, as a cancelled one does.
			EtceteraAndroid.ChosenImagePath = Path.Combine(DataFolder, "notes.txt");
			File.WriteAllText(EtceteraAndroid.ChosenImagePath, "notes");
			Tap("PhotoMapUI/TakePhoto");
			Assert.Null(Find("LoadingTransitionUI"));

			EtceteraAndroid.ChosenImagePath = Picture("camera.png", 4, 2);
			Tap("PhotoMapUI/TakePhoto");
			Assert.Equal(4, Find("PhotoGameUI/Photo").GetComponent<UITexture>().mainTexture.width);

			// Two masks make a stack: a copy is placed and one stays in the carousel.
			Drag(Carousel + "FoxMask", "PhotoGameUI/Photo");
			Assert.NotNull(Find("PhotoGameUI/Stickers/FoxMask(Clone)"));
			Assert.Null(Find(Carousel + "FoxMask/Multiple"));
			// Back on the carousel the copy merges into its stack.
			Drag("PhotoGameUI/Stickers/FoxMask(Clone)", "PhotoGameUI/Carousel/Panel");
			Assert.NotNull(Find(Carousel + "FoxMask/Multiple"));
			Assert.Null(Find(Carousel + "FoxMask(Clone)"));
			Drag(Carousel + "FoxMask", "PhotoGameUI/Photo");

			Tap("PhotoGameUI/UI/Snapshot");
			Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "PhotoSnapshot.png")));
			Assert.True(File.Exists(Gallery("JalvaviaPhoto.png")));

			// Change photo: the album's picture starts the booth again with it.
			Tap("PhotoGameUI/UI/ChoosePhoto");
			EtceteraAndroid.ChosenImagePath = Picture("album.png", 2, 3);
			Tap("PhotoMapUI/ChoosePhoto");
			Assert.Null(Find("PhotoMapUI"));
			Assert.Equal(2, Find("PhotoGameUI/Photo").GetComponent<UITexture>().mainTexture.width);

			Tap("PhotoGameUI/UI/ScanMore");
			Tap("ScanMorePopup/Close");
			Assert.True(Find("PhotoGameUI/UI/Close").GetComponent<UIButton>().isEnabled);
			Tap("PhotoGameUI/UI/Close");
			Until("MainMenuScene");
			Assert.NotNull(Find("MainMenuUI"));
		}

		[Fact]
		public void OnIOSARecordingIsSavedWhenStoppedAndThrownAwayWhenThePhotoChangesOrTheBoothCloses()
		{
			Boot(RuntimePlatform.IPhonePlayer);
			Tap("MainMenuUI/ScrollView/Grid/Meadow(Clone)/PhotoScene");
			EtceteraAndroid.ChosenImagePath = Picture("album.png", 4, 3);
			Tap("PhotoMapUI/ChoosePhoto");

			// What the program prints while it records, as the host shows it.
			Assert.DoesNotContain("Exception", Printed(() =>
			{
				// A changed photo starts the booth again, with one recorder.
				Tap("PhotoGameUI/UI/Record");
				Tap("PhotoGameUI/UI/ChoosePhoto");
				Tap("PhotoMapUI/ChoosePhoto");

				Tap("PhotoGameUI/UI/Record");
				Assert.Equal("0:14", Label("PhotoGameUI/UI/Timer/Time"));
				RunFrames(40);
				Tap("PhotoGameUI/UI/Record");
				Assert.Equal("Video recorded!", Label("MessageDialogUI/Title"));
				Assert.Equal("0:00", Label("PhotoGameUI/UI/Timer/Time"));

				Tap("MessageDialogUI/Close");
				Tap("PhotoGameUI/UI/Record");
				Tap("PhotoGameUI/UI/Close");
				RunFrames(340);
			}));

			// Only the stopped recording is saved.
			Assert.Equal(new[] { Gallery("JalvaviaDTR_Music.mov") }, Directory.GetFiles(Gallery(""), "*.mov"));
			// A recorder made where there is no recording camera is let go without error.
			new VideoRecordingController().Dispose();
		}
	}
}
