/*
 * Treats several AnimatedDummies as one animation played back to back. Awake sums the chunks' clip
 * lengths; Play queues a one-frame wait, then each chunk's play action in order, advancing
 * _currentChunkIndex between chunks, while Update forwards dummy callbacks to the chunk now
 * playing. SampleDummyAt maps a normalized time over the whole chain to one chunk and a time local
 * to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------------

public class AnimatedDummiesChain : MonoBehaviour, IAnimatedDummies
{
	public AnimatedDummies[] chain;
	/// <summary>
	/// Seconds per chunk in chain order; divided by chainTotalTime they become the weights used
	/// when sampling.
	/// </summary>
	private float[] chunkTimes;
	private float chainTotalTime;
	
	// Variables used to make DIY animation with LateUpdate calling
	private Dictionary<string, Action<Transform>> _onDummyUpdates;
	private bool _bChainIsPlaying;
	private int _currentChunkIndex;

	private ActionSequence _sequence;
	
	public void Awake()
	{
		chunkTimes = new float[chain.Length];
		for (int i = 0; i < chain.Length; i++)
		{
			chunkTimes[i] = chain[i].GetAnimationTime();
			chainTotalTime += chunkTimes[i];
		}
	}
	
	public UnityEngine.Transform GetDummyTransform(string dummy)
	{
		if(_bChainIsPlaying)
		{
			var currentChain = chain[_currentChunkIndex];
			return currentChain.GetDummyTransform(dummy);
		}
		// Outside playback there is no current chunk, so null is returned.
		return null;
	}
	
	public float GetAnimationTime()
	{
		return chainTotalTime;
	}
	
	public void Play(float from, float to, Action onFinish)
	{
		Play(from, to, null, onFinish);
	}
	
	public void Play(float from, float to, Dictionary<string, Action<Transform>> onDummyUpdates, Action onFinished)
	{
		// Ending any running sequence first keeps two sequences from advancing the same index.
		if(_sequence != null)
		{
			_sequence.Terminate();
		}
		_onDummyUpdates = onDummyUpdates;
		_currentChunkIndex = 0;
		
		_sequence = new ActionSequence();
		// _bChainIsPlaying turns true only after this one-frame wait, so during that frame
		// StopPlaying does nothing and GetDummyTransform returns null.
		_sequence.Add(new ActionWait1Frame());
		_sequence.Add(new ActionCall(delegate()
		{
			_bChainIsPlaying = true;
		}));
		for(var i = 0; i < chain.Length; i++)
		{
			// Every chunk is queued with from 0 and to 1, whatever from and to Play received; no
			// increment follows the last chunk, so the index stays inside chain.
			_sequence.Add(chain[i].GetPlayAction(0, 1));
			if(i < chain.Length - 1)
			{
				_sequence.Add(new ActionCall(delegate()
				{
					_currentChunkIndex++;
				}));
			}
		}
		
		_sequence.OnFinish += delegate(GameAction a)
		{
			_bChainIsPlaying = false;
			LangUtils.InvokeEvent(onFinished);
		};
		_sequence.Start();
	}
	
	public void StopPlaying()
	{
		if(_bChainIsPlaying)
		{
			_sequence.Terminate();
			_bChainIsPlaying = false;
		}
	}
	
	public void Update()
	{
		if(_bChainIsPlaying && _onDummyUpdates != null)
		{
			AnimatedDummies currentChunk = chain[_currentChunkIndex];
			foreach(var kp in _onDummyUpdates)
			{
				Action<Transform> action = kp.Value as Action<Transform>;
				LangUtils.InvokeEvent(action, currentChunk.GetDummyTransform(kp.Key));
			}
		}
	}
	
	public void SampleDummyAt(string dummy, float normalizedTime, out Vector3 position, out Quaternion rotation)
	{
		AnimatedDummies chunk;
		float viewNormalizedTime;
		
		CalculateSamplingChunk(normalizedTime, out chunk, out viewNormalizedTime);
		chunk.SampleDummyAt(dummy, viewNormalizedTime, out position, out rotation);
	}
	
	private void CalculateSamplingChunk(float normalizedTime, out AnimatedDummies chunk, out float viewNormalizedTime)
	{
		normalizedTime = Mathf.Clamp01(normalizedTime);
		float emittedTime = 0;
		
		for(int i = 0; i < chunkTimes.Length; i++)
		{
			// Walks chunks until the cumulative weight reaches the target: with lengths 2 and 3
			// seconds, 0.6 passes the first (weight 0.4) and yields the second at (0.6 - 0.4) /
			// 0.6, about 0.33.
			float chunkWeigh = chunkTimes[i] / chainTotalTime;
			if(emittedTime + chunkWeigh >= normalizedTime)
			{
				viewNormalizedTime = (normalizedTime - emittedTime) / chunkWeigh;
				chunk = chain[i];
				return;
			}
			emittedTime += chunkWeigh;
		}
		
		// Fallback when float rounding leaves the summed weights just below the target, such as 1;
		// the end of the last chunk is used.
		chunk = chain[chain.Length - 1];
		viewNormalizedTime = 1f;
	}
	
	public bool DummyExists(string cameraDummy)
	{
		// Loose implementation, asumes all internal sub-animations achieve the same dummies
		return true;
	}
}
