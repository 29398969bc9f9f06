namespace Hangar
{
	/// <summary>
	/// What the hangar scene shares with its screens: the showroom camera and the tank on show.
	/// </summary>
	public static class HangarInfo
	{
		public static HangarCamera Camera;
		public static UnitHangar Unit;
	}
}
