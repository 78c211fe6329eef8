/*
 * On its first Update, shrinks the sibling SpriteText's character size to fit MaxWidth and
 * MaxHeight, never enlarging it, then removes itself.
 */
using UnityEngine;

public class UITextAutoScale : MonoBehaviour
{
	private SpriteText _spriteText;
    public float MaxWidth = 1000;
    public float MaxHeight = 1000;
    
    private void Awake()
    {
    	_spriteText = GetComponent<SpriteText>();
    }

	private void Update()
	{
    	float scale = 1.0f;
    	
    	// For example, a TotalWidth of 1250 against a MaxWidth of 1000 gives a scale of 0.8.
    	scale = Mathf.Min(scale, MaxWidth / _spriteText.TotalWidth);
    	scale = Mathf.Min(scale, MaxHeight / _spriteText.BaseHeight);
    	
    	if (scale < 1.0f)
    	{
    		_spriteText.SetCharacterSize(_spriteText.characterSize * scale);
    	}
    	
		Destroy(this);
	}
}
