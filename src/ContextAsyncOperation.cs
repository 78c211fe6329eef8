    /// <summary>
    /// Asynchronous operation interface
    /// </summary>
    public interface ContextAsyncOperation
    {
		/// <summary>
		/// Returns true, if asynchronous operation is done
		/// </summary>
		bool isDone
		{ 
			// Read-only; callers poll it rather than receive a callback.
			get; 
		}
		
		/// <summary>
		/// Returns progress of asynchronous operation, between 0 and 1.0f.
		/// </summary>
		float progress
		{
			get; 
		}
    }
