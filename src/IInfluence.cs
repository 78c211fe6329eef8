using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// IsTheSame detects a duplicate, Stack merges it into this one, and MakeTheSame produces a copy.
/// </summary>
public interface IInfluence
{
	bool IsStackable { get; }
	
	// returns true if two influenes are the same
	bool IsTheSame(IInfluence affect);
	
	// stacks duplicated affect to current affect
	void Stack();
	
	// copy self to the new one
	IInfluence MakeTheSame();
}

public interface IInfluenceDiscret : IInfluence
{
	// Stacks influence, call, when time limit expires. Returns true if the influence 
	// is still actual and can be used further, false if we should strip spent influence from main container
	bool Spend();
}
