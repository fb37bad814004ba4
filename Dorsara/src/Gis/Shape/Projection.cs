namespace Dorsara.Gis.Shape
{
	/// <summary>
	/// The Projection enumeration constants are used to identify the output mode required for a shape. The Shape class 
	/// supports either Geographic or Utm output modes.
	/// </summary>
	public enum Projection {Geographic, Utm};

}
