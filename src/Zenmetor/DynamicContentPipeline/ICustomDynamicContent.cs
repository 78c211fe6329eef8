using Zenmetor.ABTesting;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// ICustomDynamicContent enables platform services to check and download additional data at runtime to support data content that is bandwidth intensive and only subset of data downloaded
	/// </summary>
	public interface ICustomDynamicContent
	{
		/// <summary>
		/// Start downloading the assets to applicable abpath:// path
		/// </summary>
		/// <param name="resolution">resolution of AB experiment</param>
		void StartContentUpdate(Resolution resolution);
		
		/// <summary>
		/// Start checking for updates
		/// </summary>
		/// <param name="resolution">resolution of AB experiment</param>
		void CheckForUpdates(Resolution resolution);
		
		/// <summary>
		/// Gets the actual progress of progress
		/// </summary>
		/// <remarks>Invalid if IsInProgress is true</remarks>
		float Progress { get; }
		
		/// <summary>
		/// Whether Content update is in progress
		/// </summary>
		bool IsInProgress { get; }
		
		/// <summary>
		/// Result of the content update.
		/// </summary>
		/// <remarks> Invalid if IsInProgress is true </remarks>
		bool Result { get; }
		
		/// <summary>
		/// Size of the last update returned from checking for updates
		/// </summary>
		/// <remarks>Invalid if IsInProgress is true</remarks>
		long LastUpdateSize { get; }
		
		/// <summary>
		/// Invalidates the last check.
		/// </summary>
		/// <remarks>Invalidates the last check when going back to menu to force re-check of updates.</remarks>
		void InvalidateLastCheckReport();
	}
}
