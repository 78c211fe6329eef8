/*
 * Holds the parts of the hero skills screen assigned in the inspector, such as the portrait
 * anchor, ability button anchors, texts and level bar, and has no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroesSkillsScreenGUI : MonoBehaviour
{
    public Transform heroPortraitAnchor;
    public List<Transform> abilityButtonsAnchors;
    public SpriteText abilityCaption;
    public SpriteText abilityDescription;
    public SpriteText levelValue;
    public SpriteText xpValue;
    public UIProgressBar levelProgress;
    public SpriteText heroName;

    private GameObject heroPortrait;
    private ClassHeroRef heroRef;
    private List<AbilityButton> abilityButtons = new List<AbilityButton>();
}
