/*
 * Makes a sticker item that holds an animated music character, which poses at the character's
 * carousel keyframe and snaps into a stage slot when dropped inside one. Dropping into a slot
 * attaches the item and logs an analytics event; dragging it out detaches it and logs another
 * event. Depth is 9 while dragging and 7 once dropped.
 */
using UnityEngine;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;

public class MusicCharacterItem : StickerItem
{
    [SerializeField]
    private Transform _characterContainer;
    private MusicStageSlot _stageSlot;

    public MusicCharacter MusicCharacter { get; set; }

    public Transform CharacterContainer { get { return _characterContainer; } }

    public override void Initialize(bool originalScale = true)
    {
        // Placed characters are not pushed back inside their parent panel at drag end.
        _constrainItemToPanel = false;
        MusicCharacter = _characterContainer.GetComponentInChildren<MusicCharacter>();
        // The character is posed and its widget resized before the inherited initialization runs.
        MusicCharacter.Animator.GoToKeyframe(MusicCharacter.CarouselPauseKeyframe);
        (MusicCharacter.Widget as UIAnimationWidget).UpdateAnimationSize();
        base.Initialize(originalScale);
    }
    
    protected override void InitializeMultipleAnimation()
    {
    	// The copy shown in the multiple widget gets the same pause pose as this item's character.
    	MusicCharacter multipleCharacter = MultipleWidget.GetComponentInChildren<MusicCharacter>();
    	multipleCharacter.Animator.GoToKeyframe(this.MusicCharacter.CarouselPauseKeyframe);
        (multipleCharacter.Widget as UIAnimationWidget).UpdateAnimationSize();
    }

    public override void ReturnToCarousel()
    {
        base.ReturnToCarousel();
        _stageSlot = null;
    }

    protected override void OnDragDropEnd()
    {
        base.OnDragDropEnd();

        // The slot is searched from the new parent upward, so dropping anywhere under a slot
        // counts as placing the character in it.
        _stageSlot = NGUITools.FindInParents<MusicStageSlot>(transform.parent);
        if (_stageSlot != null)
        {
            if (MusicCharacter == null)
            {
                Debug.LogError("Music character is null, you need to set this in code");
                return;
            }
            
            restriction = Restriction.None;
            _stageSlot.ChildAttached(this);
            
            var eventParams = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, Item.gameObject.name, _stageSlot.gameObject.name, string.Empty);
			FlurryAnalyticsManager.LogEvent(Analytics.CHARACTER_PLACED, eventParams, false);
			// The item springs to the slot's local origin.
			SpringPosition.Begin(gameObject, Vector3.zero, 30.0f);
        }
        SetDepth(7);
    }

    protected override void OnDragDropStart()
    {   
        base.OnDragDropStart();

        // Only an item that was in a slot detaches and logs removal; the slot reference is cleared
        // so a later drop looks it up again. A missing character returns early, and that return
        // also skips the depth change.
        if(_stageSlot != null)
        {   
            if(MusicCharacter == null)
            {
                Debug.LogError("Music character is null, you need to set this in code");
                return;
            }
            
            restriction = Restriction.VerticalDynamic;
            _stageSlot.ChildDetached(this);
            
            var eventParams = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, Item.gameObject.name, string.Empty, string.Empty);
			FlurryAnalyticsManager.LogEvent(Analytics.CHARACTER_REMOVED, eventParams, false);
            _stageSlot = null;
        }        
        SetDepth(9);
    }       
}
