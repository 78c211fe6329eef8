/*
 * Draws a script picker, returning the chosen MonoBehaviour and updating the method name through
 * ref.
 */
using UnityEngine;

public interface IGUIScriptSelector
{
	MonoBehaviour DrawScriptSelection(MonoBehaviour script, ref string method);
}
