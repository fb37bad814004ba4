namespace Dorsara.Gis.Coordinates
{
	/// <summary>
	/// The Osgb36GeoidDatum enumeration is used to indicate the Geoid heights 
	/// datum file to be used when accessing the Geoid height from the Datum file. A Datum 
	/// covers various regions at various resolutions.
	/// </summary>
	public enum Osgb36GeoidDatum
	{
		/// <summary>
		/// OutsideModelBoundary is the first member and takes value zero. Inserting a member before
		/// any other shifts the values of all members after it.
		/// </summary>
		OutsideModelBoundary, 
		NewlynUkMainland, 
		StMarysScillyIsles, 
		Douglas02IsleofMan, 
		StornowayOuterHebrides, 
		StKildaStKilda, 
		LerwickShetlandIsles, 
		NewlynOrkneyIsles, 
		FairIsleFairIsle, 
		FlannanIslesFlannanIsles, 
		NorthRonaNorthRona, 
		SuleSkerrySuleSkerry, 
		FoulaFoula, 
		MalinHeadRepublicofIreland, 
		BelfastNorthernIreland  
	}
}
