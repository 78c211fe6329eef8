/*
 * Shows a text label at a map button and plays its animation curves; it unsubscribes and destroys
 * itself when that button is pressed.
 */
using UnityEngine;

public class OnMapButtonPointer : MonoBehaviour
{
	private ButtonProcessor _button;
	public SpriteText label;
	public SlicedSprite background;
	
	public UIAnimationCurves curves;
	
	public void Initialize(ButtonProcessor button, string text)
	{
		_button = button;
		_button.OnButtonPressed += OnButtonPressed;
		
		label.Text = text;
		
		// For a label 100 units wide, the background is 230 wide and the label sits at x = -138,
		// keeping its y and z.
		float backgroundWidth = label.TotalWidth + 130f;
		Vector3 p = label.transform.localPosition;
		label.transform.localPosition = new Vector3(-backgroundWidth/2f-23f, p.y, p.z);
		
		background.SetWidth(backgroundWidth);
		
		curves.CollectElements();
		curves.Play();
	}
	
	private void OnButtonPressed()
	{
		_button.OnButtonPressed -= OnButtonPressed;
		GameObject.Destroy(this.gameObject);
	}
}
