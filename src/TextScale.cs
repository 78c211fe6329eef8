/*
 * Shrinks the character size of the SpriteText on the same object until its text fits within
 * maxWidth and maxHeight; Awake must run before Scale.
 */
using UnityEngine;

public class TextScale : MonoBehaviour {
    protected SpriteText _spriteText;
    public float maxWidth = 1000f;
    public float maxHeight = 1000f;

	void Awake () {
        _spriteText = GetComponent<SpriteText>();
    }

	public void Scale () {
        float scale = 1f;
        if (_spriteText.TotalWidth != 0) scale = Mathf.Min(scale, maxWidth / _spriteText.TotalWidth);
        int lineCount = _spriteText.GetDisplayLineCount();
        // Extra spacing is added only between lines, so 3 lines at lineSpacing 1.5 span 3 + 2 ×
        // 0.5 = 4 base heights.
        float maxTextHeight = _spriteText.BaseHeight * (lineCount + (lineCount - 1) * (_spriteText.lineSpacing - 1f));
        if (maxTextHeight != 0) scale = Mathf.Min(scale, maxHeight / maxTextHeight);
        // Scale starts at 1, so text is only ever shrunk, never enlarged.
        if (scale < 1) _spriteText.SetCharacterSize(_spriteText.characterSize * scale);
    }
}
