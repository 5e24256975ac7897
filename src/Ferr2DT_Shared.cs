	public enum Ferr2DT_ColorType
	{
		SolidColor,
		Gradient,
		DistanceGradient,
		PreserveVertColor,
	}
	
	public enum Ferr2DT_FillMode
	{
		Closed,				//path closes in on the first point
		Skirt,				//path extends infinitely downwards and close to the first point's x position
		None,				//don't fill (just a line)
		InvertedClosed,		//path closes in on first point but is invereted so every other area is filled
		FillOnlyClosed,		//fills the area between the path and another path and it closes off between the start and end points
		FillOnlySkirt,		//fills the area between the path and another path and skirts between the start and end points
	}
	
	public enum Ferr2DT_TerrainDirection
	{
		Top,
		Left,
		Right,
		Bottom,
		/// <summary>
		/// Top to Bottom take 0 to 3. None stays 100 however many members are added above it.
		/// </summary>
		None = 100		//use this to specify no direction (e.g. maybe you have a path which doesn't describe a contour/directional line)
	}
	
    public interface Ferr2D_IPath {
        void Build(bool aFullRebuild);
    }
