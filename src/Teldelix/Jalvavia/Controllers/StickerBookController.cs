using System;
using System.Collections.Generic;
using System.IO;
using Teldelix.Core;
using Teldelix.Core.IO;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using UnityEngine;
using Analytics = Teldelix.Jalvavia.Defines.Analytics;

namespace Teldelix.Jalvavia.Controllers
{
    public class StickerBookController : Controller<StickerBookUI>
    {
        public enum StickerBookResult
        {
            BACK,
            SCAN
        }

        private ScanMoreController _scanPopupController;
        private UnlockableContentDataEntry _selectedBackground;
        private readonly List<Teldelix.Talravex.UI.StickerBook.BinaryObject> _slots = new List<Teldelix.Talravex.UI.StickerBook.BinaryObject>();

        //used to track the order of stickers on screen
        private List<StickerItem> _stickerDepth = new List<StickerItem>();

        public StickerBookController(UnlockableContentDataEntry selectedBackground)
            : base("StickerBookUI", (int)GameDefines.ViewDepths.HUD, false)
        {
            _selectedBackground = selectedBackground;
            AddView();
        }

        protected override void OnViewAdded()
        {
            _view.scanMorePressed += OnScanMore;
            _view.snapshotTaken += OnSnapshotTaken;
            _view.closePressed += OnClose;
            _view.stickerDragStarted += OnStickerDragStarted;
            _view.stickerDragStopped += OnStickerDragStopped;
            _view.stickerReleased += OnStickerReleased;

            var parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, string.Empty, string.Empty);
            FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_SCENE_TIME, parameters, true);

            #region Seting Up Data

            //get all stickers
            UnlockableContentDataEntry[] lockedStickers;
            UnlockableContentDataEntry[] unlockedStickers;
            StickerBookManager.GetAllStickerUnlockableContentData(out lockedStickers, out unlockedStickers);

            var lockedStickerInfo = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[lockedStickers.Length];
            var unlockedStickerInfo = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[unlockedStickers.Length];

            ContentLicense license = AppManager.ActiveLicense;

            string path = FileHelper.PathCombine(license.Name, "StickerBook", "Stickers");

            for (int i = 0; i < lockedStickers.Length; ++i)
            {
                UI2DSprite sprite = Resources.Load<UI2DSprite>(FileHelper.PathCombine(path, lockedStickers[i].contentData.AssetPath));
                lockedStickerInfo[i] = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>(lockedStickers[i], sprite);
            }

            for (int i = 0; i < unlockedStickers.Length; ++i)
            {
                UI2DSprite sprite = Resources.Load<UI2DSprite>(FileHelper.PathCombine(path, unlockedStickers[i].contentData.AssetPath));
                unlockedStickerInfo[i] = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>(unlockedStickers[i], sprite);
            }

            //get saved sticker book data for the active page
            StickerBookBinaryEntry[] entries;

            StickerBookEntry[] looseStickers;
            bool hasEntry = StickerBookManager.GetSavedEntryDataForActivePage(out entries, out looseStickers);

            _view.SetBackground(_selectedBackground);
            if (hasEntry)
            {
                _view.ApplySavedData(entries, looseStickers);
            }

            _view.AddStickers(unlockedStickerInfo);
            _view.AddLockedStickers(lockedStickerInfo);

            #endregion

            #region Setting Up Slots

            _slots.Clear();

            _slots.AddRange(_view.GetBookBackground().BinaryObjects);

            StickerBookManager.SetBinaryObjectCountForActivePage(_slots.Count);

            for (int i = 0; i < _slots.Count; ++i)
            {
                _slots[i].stickerRemoved += OnStickerRemovedFromBinaryObject;
                _slots[i].stateChanged += OnBinaryObjectStateChanged;
            }

            #endregion

            #region Setting up sticker Depth ordering

            int numStickers = _view.StickerContainer.transform.childCount;
            for (int i = numStickers - 1; i >= 0; --i)
            {
                Transform t = _view.StickerContainer.transform.GetChild(i);
                StickerItem item = t.GetComponent<StickerItem>();
                _stickerDepth.Add(item);
            }
            UpdateStickerDepth();
            #endregion
        }

        private void OnStickerRemovedFromBinaryObject(int objectIndex)
        {
            StickerBookManager.RemoveStickerFromBinaryObjectInActivePage(objectIndex);
        }

        private void OnBinaryObjectStateChanged(int index, bool isActive)
        {
            StickerBookManager.SetStateForBinaryObjectInActivePage(index, isActive);
        }

        private void OnStickerDragStarted(CarouselItem sticker)
        {
			//Play SFX
            Teldelix.Core.SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.SFX_STICKER_Drag, "SFX", false);
            for (int i = 0; i < _slots.Count; ++i)
            {
                _slots[i].OnItemRemoved(sticker);
            }
            sticker.StopAnimation();
        }

        private void OnStickerDragStopped(CarouselItem sticker)
        {
			//Play SFX
            Teldelix.Core.SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.SFX_STICKER_Drop, "SFX", false);
            if (sticker.IsOverCarousel)
            {
                sticker.StopAnimation();
            }
            else
            {
				 var parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name,sticker.Item.gameObject.name, string.Empty, string.Empty);
                FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_STICKER_ADJUSTED, parameters, false);
            }
        }

        private void OnStickerReleased(CarouselItem sticker, GameObject surface)
        {
            var binaryObject = surface.GetComponent<Talravex.UI.StickerBook.BinaryObject>();
            bool isInList = _stickerDepth.Contains(sticker as StickerItem);
            if (binaryObject)
            {
                binaryObject.OnItemDropped(sticker);
                sticker.PlayAnimation();
                StickerBookManager.AddStickerToBinaryObjectActivePage(binaryObject.Index, sticker as StickerItem);

                if (isInList)
                {
                    _stickerDepth.Remove(sticker as StickerItem);
                }
            }
            else if (sticker.IsOverCarousel)
            {
                
				var parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, sticker.Item.gameObject.name, string.Empty, string.Empty);
                FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_STICKER_REMOVED, parameters, false);
                sticker.StopAnimation(); 
                StickerBookManager.RemoveStickerFromActivePage(sticker as StickerItem);
                if (isInList)
                {
                    _stickerDepth.Remove(sticker as StickerItem);
                }
            }
            else
            {
            
				var parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, sticker.Item.gameObject.name, string.Empty, string.Empty);
                FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_STICKER_PLACED, parameters, false);
                sticker.PlayAnimation(); 
                StickerBookManager.PlaceStickerOnActivePage(sticker as StickerItem);
                if (isInList)
                {
                    _stickerDepth.RemoveAt(_stickerDepth.IndexOf(sticker as StickerItem));
                }
				_stickerDepth.Insert(0, sticker as StickerItem);
				UpdateStickerDepth();
            }
        }

        protected void UpdateStickerDepth()
        {
            for (int i = 0; i < _stickerDepth.Count; ++i)
            {
                _stickerDepth[i].SetDepth(_stickerDepth.Count - i);
            }
        }

        protected override void OnViewOutStarted()
        {
            StickerBookManager.ApplyDepthsForStickersInActivePage(_stickerDepth);

            _view.scanMorePressed -= OnScanMore;
            _view.snapshotTaken -= OnSnapshotTaken;
            _view.closePressed -= OnClose;
            _view.stickerDragStarted -= OnStickerDragStarted;
            _view.stickerDragStopped -= OnStickerDragStopped;
            _view.stickerReleased -= OnStickerReleased;

            for (int i = 0; i < _slots.Count; ++i)
            {
                _slots[i].stateChanged -= OnBinaryObjectStateChanged;
                _slots[i].stickerRemoved -= OnStickerRemovedFromBinaryObject;
            }

            _slots.Clear();
        }

        protected void OnScanMore()
        {
            _view.DisableUI();

            PlayUIButtonClickSound();

            _scanPopupController = new ScanMoreController();
            _scanPopupController.complete += OnScanPopupComplete;
        }

        private void OnScanPopupComplete()
        {
            _view.EnableUI();

            _scanPopupController.complete -= OnScanPopupComplete;

            if (_scanPopupController.Result == (int)ScanMoreController.ScanMoreResult.SCAN)
            {
                TriggerComplete((int)StickerBookResult.SCAN);
            }
            _scanPopupController = null;
        }

        protected void OnSnapshotTaken(Texture screenshot)
        {
            if (screenshot is Texture2D)
            {
                var png = ((Texture2D)screenshot).EncodeToPNG();
                UnityEngine.Object.Destroy(screenshot);

                string path = Application.temporaryCachePath + "/StickerSnapshot.png";
                File.WriteAllBytes(path, png);

                int numStickers = _view.StickerContainer.transform.childCount;
                var parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, numStickers.ToString(), string.Empty, string.Empty);
                FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_PHOTO_TAKEN, parameters, false);

                if (File.Exists(path))
                {
					//Play SFX
                    SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.CAMERA_CLICK, "SFX", false);

                    _view.Flash();
                    _view.Flash();
                   
#if UNITY_ANDROID && !JALVAVIA_VALIDATION_TEST
                    EtceteraAndroid.saveImageToGallery(path, "JalvaviaSticker.png");
#endif
                }

            }
        }

        protected void OnClose()
        {
            var parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, string.Empty, string.Empty);
            FlurryAnalyticsManager.EndTimedEvent(Analytics.STICKER_BOOK_SCENE_TIME, parameters);

            parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, string.Empty, string.Empty);
            FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_SCENE_EXITED, parameters, false);
            PlayUIButtonClickSound();

            TriggerComplete((int)StickerBookResult.BACK);
        }
    }
}
