using System;

using UnityEngine;


// IGUI (Immediate GUI) interface helper
public interface IGUIHelper
{
	// Returns enum value, selected from popup field
	Enum 	EnumField(string label, Enum selected);
	
	// Returns color selected
	Color 	ColorField(string label, Color color);
	
	// Returns Vector3 value from input fields
	Vector3 Vector3Field(string label, Vector3 val);
	
	// Returns float selected from input field
	float 	FloatField(string label, float val);
	
	// Returns string enter from input field
	string 	TextField(string label, string val);
	
	// Returns object selected from input fielf
	UnityEngine.Object 	ObjectField(string label, Type type, UnityEngine.Object obj);
}
