using System;
using System.Collections.Generic;
using UnityEngine;
using Teldelix.Jalvavia.Data;

/// <summary>
/// Music stage screen, the music counterpart of PhotoGameUI: the stage slots, a carousel of the
/// unlocked characters to drag onto them, and the close, scan-more and (except on Android) record
/// buttons, whose presses it turns into events.
/// </summary>
public class MusicStageView : Teldelix.UI.View
{
	private const string CHARACTER_BUTTON_PATH = "UI/Carousel/MusicCharacterButton";

	[SerializeField]
	private UIButton closeButton;

	[SerializeField]
	private UIButton scanMoreButton;

	[SerializeField]
	private RecordButton recordButton;

	[SerializeField]
	private RecordTimerWidget recordTimerWidget;

	[SerializeField]
	private UIGrid carouselGrid;

	[SerializeField]
	private BoxCollider carouselCollider;

	[SerializeField]
	private List<MusicStageSlot> stageSlots;

	public event Action<bool> RecordVideo;
	public event Action CloseRequested;
	public event Action ScanMore;

	public List<MusicStageSlot> StageSlots
	{
		get { return stageSlots; }
	}

	public RecordTimerWidget RecordTimerWidget
	{
		get { return recordTimerWidget; }
	}

	protected override void OnViewStart()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			recordButton.gameObject.SetActive(false);
			recordTimerWidget.gameObject.SetActive(false);
		}
		else
		{
			EventDelegate.Add(recordButton.Button.onClick, OnRecordButtonClicked);
		}

		EventDelegate.Add(closeButton.onClick, OnClosePressed);
		EventDelegate.Add(scanMoreButton.onClick, OnScanMorePressed);
	}

	protected override void OnViewDestroy()
	{
		if(Application.platform != RuntimePlatform.Android)
		{
			EventDelegate.Remove(recordButton.Button.onClick, OnRecordButtonClicked);
		}

		EventDelegate.Remove(closeButton.onClick, OnClosePressed);
		EventDelegate.Remove(scanMoreButton.onClick, OnScanMorePressed);
	}

	/// <summary>
	/// characters[i] is the prefab of contentEntries[i]; a missing prefab is left out. Each character
	/// goes into the carousel as a stack of its unlocked copies.
	/// </summary>
	public void CreateMusicCharacters(List<MusicCharacter> characters, UnlockableContentDataEntry[] contentEntries)
	{
		MusicCharacterItem buttonPrefab = Resources.Load<MusicCharacterItem>(CHARACTER_BUTTON_PATH);

		for(int i = 0; i < characters.Count; i++)
		{
			if(characters[i] == null)
			{
				continue;
			}

			MusicCharacterItem item = Instantiate(buttonPrefab) as MusicCharacterItem;
			MusicCharacter character = Instantiate(characters[i]) as MusicCharacter;

			character.transform.parent = item.CharacterContainer;
			character.transform.localPosition = Vector3.zero;
			character.transform.localScale = Vector3.one;

			item.ContentId = contentEntries[i].contentData.ID;
			item.Item = character.Widget;
			item.CarouselCollider = carouselCollider;
			item.CarouselGrid = carouselGrid;
			item.SortId = i;
			item.IsNew = contentEntries[i].unlockableData.IsNew;

			item.transform.parent = carouselGrid.transform;
			item.InstanceId = Guid.NewGuid();
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			item.Initialize(false);
			item.Count = contentEntries[i].unlockableData.Count;
			item.SetDepth(9);
		}

		carouselGrid.Reposition();
	}

	public void SetRecordingState(bool recording)
	{
		recordButton.SetRecording(recording);
		recordTimerWidget.SetRecording(recording);
	}

	public void SetRecordingAvailability(bool available)
	{
		recordButton.SetAvailability(available);
	}

	private void OnRecordButtonClicked()
	{
		// Each click asks for the opposite of the current recording state.
		if(RecordVideo != null)
		{
			RecordVideo(!recordTimerWidget.Recording);
		}
	}

	private void OnClosePressed()
	{
		if(CloseRequested != null)
		{
			CloseRequested();
		}
	}

	private void OnScanMorePressed()
	{
		if(ScanMore != null)
		{
			ScanMore();
		}
	}
}
