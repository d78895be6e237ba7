public static class MjStatic
{
	// First index >= start holding a tile of that face, else -1
	public static int FindIndexOfFace(MjTile[] tiles, int face, int start)
	{
		for (int i = start; i < tiles.Length; i++)
			if (tiles[i].face == face)
				return i;
		return -1;
	}
}
