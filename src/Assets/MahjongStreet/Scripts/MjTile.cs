using System;
using UnityEngine;

// A mahjong tile by its id: 1-36 characters, 37-72 circles, 73-108 bamboos, 109-136 honours
// (4 of each face), 137-144 flowers; 0 is no tile and sorts after every tile.
public struct MjTile : IComparable<MjTile>, IEquatable<MjTile>
{
	int id;

	public MjTile(int id)
	{
		this.id = id;
	}

	public static implicit operator MjTile(int id)
	{
		return new MjTile(id);
	}

	public static implicit operator int(MjTile tile)
	{
		return tile.id;
	}

	// 0-8 characters, 9-17 circles, 18-26 bamboos, 27-30 winds, 31-33 dragons, 34-41 flowers, -1 no tile
	public int face
	{
		get
		{
			// Ids 0 and below have no face, and -1 fails every suit and honour test.
			if (id <= 0)
				return -1;
			// Flowers sit after the 34 playing faces: id 137 gives 34, id 144 gives 41.
			if (id > 136)
				return id - 103;
			// Four ids per face: ids 1-4 give face 0, id 37 gives 9, the first circle.
			return (id - 1) / 4;
		}
	}

	// 0 characters, 1 circles, 2 bamboos, 3 honours, 4 flowers
	public int suit
	{
		get { return id > 0 ? (isFlower ? 4 : face / 9) : -1; }
	}

	public bool isFlower { get { return id > 136; } }
	// Any honour, dragons too: the hand's wind calls, sounds and chow check take faces 27-33
	public bool isWind { get { return face >= 27 && face <= 33; } }
	public bool isCharacter { get { return suit == 0; } }
	public bool isCircle { get { return suit == 1; } }

	// The tile n faces along in its suit
	public MjTile shift(int n)
	{
		// Four ids per face, so id 37 shifted by 1 is 41, the second circle, and shifted by -1 is
		// 33, a character.
		return id + n * 4;
	}

	public Sprite sprite
	{
		// Indexed by the raw id, not by the face.
		get { return TileSprite.instance.sprites[id]; }
	}

	public int CompareTo(MjTile other)
	{
		if (id == other.id)
			return 0;
		// 0 compares greater than every real id, so sorting leaves empty slots at the end.
		if (id == 0)
			return 1;
		if (other.id == 0)
			return -1;
		return id.CompareTo(other.id);
	}

	public bool Equals(MjTile other)
	{
		return id == other.id;
	}

	public override bool Equals(object obj)
	{
		return obj is MjTile && Equals((MjTile)obj);
	}

	public override int GetHashCode()
	{
		// The id is unique per tile, so it serves as the hash.
		return id;
	}

	public override string ToString()
	{
		return id.ToString();
	}
}
