/*
 * Keeps an int XOR-ed with a random mask drawn on each assignment and unmasks it on every read;
 * the implicit conversions let it stand in for int.
 */
namespace GameSecurity
{
	// An int kept masked in memory
	public struct safeInt
	{
		static System.Random keys = new System.Random();
		int mask;
		int masked;

		public safeInt(int value)
		{
			mask = keys.Next();
			masked = value ^ mask;
		}

		public static implicit operator int(safeInt s)
		{
			return s.masked ^ s.mask;
		}

		public static implicit operator safeInt(int value)
		{
			return new safeInt(value);
		}

		public override string ToString()
		{
			return ((int)this).ToString();
		}
	}
}
