/*
 * Chooses the current loading tip, and the splash referenced by that tip, from all LoadingTipRef
 * entries. Candidates are filtered by context, tags and key. The static constructor makes an
 * initial pick in the UNDEFINED context, which accepts every tip. Outside UNDEFINED, tips already
 * in history are avoided until every candidate has been shown. Then those entries are dropped from
 * history and the pick is retried.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class LoadingSplashRotator
{
	public static LoadingSplashRef currentSplash;
	public static LoadingTipRef currentTip;

	// History of tips show removed on next rotation
	private static List<LoadingTipRef> allTips = Reference.GetList<LoadingTipRef>();
	/// <summary>
	/// Records every picked tip; it is pruned only when a rotation finds no unshown candidate.
	/// </summary>
	private static List<LoadingTipRef> history = new List<LoadingTipRef>();
	
	static LoadingSplashRotator ()
	{
		RotateLoadingScreen(LoadingTipRef.Context.UNDEFINED, null, null);
	}
	
	public static void RotateLoadingScreen (LoadingTipRef.Context context, IEnumerable<string> tags, string key)
	{
		// Tags take part in filtering only if the sequence is non-empty and its first element is
		// non-empty.
		bool useTagsFiltering = tags != null && tags.Count() > 0 && !string.IsNullOrEmpty(tags.FirstOrDefault());
		bool useKeyFiltering = !string.IsNullOrEmpty(key);
		
		IEnumerable<LoadingTipRef> tempTips = FilterTips(context, tags, key, useTagsFiltering, useKeyFiltering);
		// Second try filtering without tags
		if (useTagsFiltering && tempTips.Count() == 0) tempTips = FilterTips(context, tags, key, false, useKeyFiltering);
		
		// No tips?
		if (tempTips.Count() == 0) 
		{
			// Do not cycle(!) for other contextes
			if (context != LoadingTipRef.Context.UNDEFINED) RotateLoadingScreen(LoadingTipRef.Context.UNDEFINED, null, null);
			return;
		}
		
		// UNDEFINED ignores history, so any tip can repeat in that context.
		IEnumerable<LoadingTipRef> availableTips = from tip in tempTips
													where 
														(context == LoadingTipRef.Context.UNDEFINED)
														? 
														true 
														: 
														!(
															history.Contains(tip)
														)
													select tip;
		
		if (availableTips.Count() > 0) 
		{
			UnityEngine.Random.seed = DateTime.Now.Millisecond;
			currentTip = RandomUtils.GetElement(availableTips.ToList());
			currentSplash = Reference.Get<LoadingSplashRef>(currentTip.splashId);
			
			history.Add(currentTip);
		}
		else 
		{
			// Removes this filter's tips from history; in UNDEFINED the condition is !true, so
			// history is emptied. The retry always finds a candidate, so the recursion ends.
			history = (from tip in history
						where !(
						(context == LoadingTipRef.Context.UNDEFINED)
						? 
						true 
						: 
						tempTips.Contains(tip))
						select tip).ToList();
				
			RotateLoadingScreen(context, tags, key);
		}
	}
	
	private static IEnumerable<LoadingTipRef> FilterTips (LoadingTipRef.Context context, IEnumerable<string> tags, string key, bool useTagsFiltering, bool useKeyFiltering)
	{
		return allTips.FindAll(delegate (LoadingTipRef tip) 
		{
			// A tip whose context is ANY passes the context check for every requested context.
			bool tipContextExists = tip.context != LoadingTipRef.Context.ANY;
			
			// Special case: UNDEFINED = ANY
			if (context == LoadingTipRef.Context.UNDEFINED) return true;
			
			// If tip context exists, and it's not equal
			if (tipContextExists && context != tip.context) return false;
			
			bool keyExists = !string.IsNullOrEmpty(tip.key);
			bool tagsExists = tip.tags != null && tip.tags.Count > 0;
			bool keysIsEqual = false;
			bool tagIntersects = false;
			
			if (useKeyFiltering && keyExists) {
				keysIsEqual = tip.key == key;
			}
			
			if (useTagsFiltering && tagsExists) {
				tagIntersects = tags.Intersect(tip.tags).Count() > 0;	
			}
			
			// With key filtering on, only tips whose key equals the key pass; a tip without a key
			// fails. With tag filtering on, a tip needs at least one shared tag. With it off, only
			// untagged tips pass.
			return ((keysIsEqual || !useKeyFiltering)
				&& (tagIntersects || !useTagsFiltering && !tagsExists));
		});
	}
}
