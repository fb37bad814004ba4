using System;

namespace Dorsara.Gis {

	/// <summary>
	/// Kept alongside the enum of the same name in Dorsara.Gis.Shape.
	/// </summary>
	[Obsolete("Use Dorsara.Gis.Shape.Projection instead.")]
	public enum Projection {Geographic,Utm};

}
