using System;
using UnityEngine;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Talravex.UI.StickerBook
{
	/// <summary>
	/// An object on a sticker book page with two states, open or closed (a safe, a garage door). A
	/// tap opens or closes it; a sticker dropped on it goes inside and shows only while it is open.
	/// Index is its place in the page's BookBackground list, under which the page saves it.
	/// </summary>
	public class BinaryObject : MonoBehaviour
	{
		[SerializeField]
		private GameObject _openState;
		[SerializeField]
		private GameObject _closedState;
		[SerializeField]
		private Transform _stickerHolder;

		private bool _isOpen;
		private CarouselItem _sticker;

		public event Action<int> stickerRemoved;
		public event Action<int, bool> stateChanged;

		public int Index { get; set; }

		void Start()
		{
			// The page keeps the state it was left in.
			StickerBookBinaryEntry[] entries;
			StickerBookEntry[] stickers;
			if(StickerBookManager.GetSavedEntryDataForActivePage(out entries, out stickers) && Index < entries.Length)
			{
				_isOpen = entries[Index].IsOpen;
			}
			ApplyState();
		}

		void OnClick()
		{
			_isOpen = !_isOpen;
			ApplyState();

			if(stateChanged != null)
			{
				stateChanged(Index, _isOpen);
			}
		}

		/// <summary>
		/// Takes the sticker inside; a sticker held before goes onto the page where the object is.
		/// </summary>
		public void OnItemDropped(CarouselItem item)
		{
			if(_sticker != null && _sticker != item)
			{
				_sticker.gameObject.SetActive(true);
				// The new sticker still sits in the page's sticker container, where the old one goes.
				_sticker.transform.parent = item.transform.parent;
				NGUITools.MarkParentAsChanged(_sticker.gameObject);
				StickerBookManager.PlaceStickerOnActivePage(_sticker as StickerItem);
			}

			_sticker = item;
			item.transform.parent = _stickerHolder != null ? _stickerHolder : transform;
			item.transform.localPosition = Vector3.zero;
			NGUITools.MarkParentAsChanged(item.gameObject);
			ApplyState();
		}

		/// <summary>
		/// Called for every object when a sticker is picked up; only the one holding it lets it go.
		/// </summary>
		public void OnItemRemoved(CarouselItem item)
		{
			if(_sticker == null || _sticker != item)
			{
				return;
			}

			_sticker = null;
			if(stickerRemoved != null)
			{
				stickerRemoved(Index);
			}
		}

		private void ApplyState()
		{
			if(_openState != null)
			{
				_openState.SetActive(_isOpen);
			}
			if(_closedState != null)
			{
				_closedState.SetActive(!_isOpen);
			}
			if(_sticker != null)
			{
				_sticker.gameObject.SetActive(_isOpen);
			}
		}
	}
}
