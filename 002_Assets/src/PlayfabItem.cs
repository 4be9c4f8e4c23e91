/*
 * Asset describing how one PlayFab item is shown: a localized name, normal and highlight sprites,
 * and an optional Spine skeleton. The skeleton comes with a skin name and an animation name, each
 * paired with a flag saying whether to set it, plus a loop flag. All values are set in the
 * inspector and exposed through read-only properties.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using Spine.Unity;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/PlayFab/Item")]
public class PlayfabItem : DJScriptableObject
{
	[SerializeField] private ContentId nameContent;
	[SerializeField] private Sprite sprite;
    [SerializeField] private Sprite highlightSprite;

	[SerializeField] private SkeletonDataAsset skeletonDataAsset;
	
	[SerializeField] private bool setSkin;
	/// <summary>
	/// SpineSkin and SpineAnimation find the skeleton by the field name "skeletonDataAsset", so
	/// renaming that field breaks both inspector pickers.
	/// </summary>
	[SerializeField, SpineSkin("", "skeletonDataAsset", true)] private string skin = "default";

	[SerializeField] private bool setAnimation;
	[SerializeField, SpineAnimation("", "skeletonDataAsset", true)] private string animation = "default";
	[SerializeField] private bool loopAnimation = true;
	
	public ContentId NameContent
	{
		get { return nameContent; }
	}
	
	public Sprite Sprite
	{
		get { return sprite; }
	}
	
	public Sprite HighlightSprite
	{
		get { return highlightSprite; }
	}
	
    public SkeletonDataAsset SkeletonDataAsset
    {
        get { return skeletonDataAsset; }
    }
    
    public bool SetSkin
    {
        get { return setSkin; }
    }
    
    public string Skin
    {
        get { return skin; }
    }
    
    public bool SetAnimation
    {
        get { return setAnimation; }
    }
    
    public string Animation
    {
        get { return animation; }
    }
    
    public bool LoopAnimation
    {
        get { return loopAnimation; }
    }
}
