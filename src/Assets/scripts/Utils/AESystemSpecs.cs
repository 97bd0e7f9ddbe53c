/// <summary>
/// The system requirements and targets of the game: frame rate, the screen resolutions it supports and renders at
/// (ResolutionChanger scales Android screens into the target range) and the least hardware of an Android device
/// (PlatformPerformanceWatchdog).
/// </summary>
public static class AESystemSpecs
{
	public const int targetFrameRate = 30;

	//smallest screen the game can be played on (landscape)
	public const int minSupportWidth = 800;
	public const int minSupportHeight = 480;

	//screens are scaled into this range
	public const int minTargetWidth = 1024;
	public const int minTargetHeight = 600;
	public const int maxTargetWidth = 1280;
	public const int maxTargetHeight = 800;

	//Android hardware: total memory is system + graphics memory in MB
	public const int androidMinCPUCount = 2;
	public const int androidMinTotalMemory = 768;
	public const int androidFallbackTotalMemory = 1280;
}
