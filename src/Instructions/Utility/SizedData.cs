/*
 * Describes a data item as a type plus an element count, and derives its size in bits and in
 * 16-bit registers from a fixed per-type bit table. Type names map to the enum without regard to
 * case, BIT is an alias of BOOL, and an unknown name becomes UNKNOWN, whose size is 0.
 */
using System;
using System.Collections.Generic;

namespace Lanvonor.Instructions.Utility
{
	class SizedData
	{
		#region DataType Enum

		public enum DataType
		{
			BCD4,
			BCD8,
			BOOL,
			BYTE,
			DINT,
			DWORD,
			ENUM,
			INT,
			LREAL,
			REAL,
			UINT,
			WORD,
			UNKNOWN
		}

		#endregion DataType Enum

		#region Members

		/// <summary>
		/// Holds the bits in one element. Every enum member is listed, so the throwing paths of the
		/// size properties below are reached only for a Type value outside the enum.
		/// </summary>
		private static Dictionary<DataType, int> _bitSizes = new Dictionary<DataType, int>
		{
			{DataType.BCD4, 4},
			{DataType.BCD8,8},
			{DataType.BOOL,1},
			{DataType.BYTE,8},
			{DataType.DINT,32},
			{DataType.DWORD,32},
			{DataType.ENUM,16},
			{DataType.INT,16},
			{DataType.LREAL,64},
			{DataType.REAL,32},
			{DataType.UINT,16},
			{DataType.WORD,16},
			{DataType.UNKNOWN,0},
		};

		private static Dictionary<string, DataType> _types = new Dictionary<string, DataType>
		{
			{"BCD4", DataType.BCD4},
			{"BCD8", DataType.BCD8},
			{"BIT", DataType.BOOL},
			{"BOOL", DataType.BOOL},
			{"BYTE", DataType.BYTE},
			{"DINT", DataType.DINT},
			{"DWORD", DataType.DWORD},
			{"ENUM", DataType.ENUM},
			{"INT", DataType.INT},
			{"LREAL", DataType.LREAL},
			{"REAL", DataType.REAL},
			{"UINT", DataType.UINT},
			{"WORD", DataType.WORD},
			{"UNKNOWN", DataType.UNKNOWN}
		};

		#endregion Members

		#region Constructor

		public SizedData()
		{
			Name = null;
			Type = DataType.UNKNOWN;
			Count = 0;
		}

		public SizedData(string name, DataType type, int count)
		{
			Name = name;
			Type = type;
			Count = count;
		}

		public SizedData(string name, string type, int count)
		{
			Name = name;
			Type = TypeForName(type);
			Count = count;
		}

		#endregion Constructor

		#region Methods

		public static int BitSizeFor(DataType type)
		{
			if (!_bitSizes.ContainsKey(type))
			{
				return 0;
			}
			else
			{
				return _bitSizes[type];
			}
		}

		/// <summary>
		/// Gives the registers for one element, rounding sizes under 16 bits up to one register:
		/// BOOL gives 1, DINT 2, LREAL 4 and UNKNOWN 0.
		/// </summary>
		public static int RegSizeFor(DataType type)
		{
			int size = BitSizeFor(type);
			if (size == 0) return 0;
			return Math.Max(size / RegisterWidth, 1);
		}

		public static int BitSizeFor(String type)
		{
			var dataType = (_types.ContainsKey(type.ToUpper())) ? _types[type.ToUpper()] : DataType.UNKNOWN;
			if (!_bitSizes.ContainsKey(dataType))
			{
				return 0;
			}
			else
			{
				return _bitSizes[dataType];
			}
		}

		/// <summary>
		/// Returns the difference of the two bit sizes as a BOOL count, so one DINT minus one INT
		/// gives BOOL ×16. The result can be negative.
		/// </summary>
		public static SizedData operator -(SizedData s1, SizedData s2)
		{
			return  new SizedData("BOOL", DataType.BOOL, s1.BitSize - s2.BitSize);
		}

		#endregion Methods

		#region Properties

		public static DataType TypeForName(string type)
		{
			string upper = type.ToUpper();
			if(_types.ContainsKey(upper))
			{
				return _types[upper];
			}
			return DataType.UNKNOWN;
		}

		public string Name { get; set; }
		public DataType Type { get; set; }

		public bool IsBitType { get { return Type == DataType.BOOL; } }
		public int Count { get; set; }

		public static SizedData Unknown { get { return new SizedData("unknown", DataType.UNKNOWN, 0); } }

		/// <summary>
		/// Gives the bits for the whole item as the per-element bits times Count, so INT ×3 is 48.
		/// </summary>
		public int BitSize
		{
			get
			{
				if (_bitSizes.ContainsKey(Type))
					return _bitSizes[Type] * Count;
				throw new Exception(string.Format("SizedData could not find type {0} in dictionary", Type.ToString()));
			}
		}

		/// <summary>
		/// True only when one element spans more than one register, such as DINT or LREAL; Count is
		/// ignored.
		/// </summary>
		public bool IsMultReg 
		{ 
			get 
			{ 
				if (_bitSizes.ContainsKey(Type))
					return _bitSizes[Type] / RegisterWidth > 1;
				throw new Exception(string.Format("SizedData could not find type {0} in dictionary", Type.ToString()));
			}
		}

		/// <summary>
		/// Divides the total bits by 16 in integer division, without the rounding up that
		/// RegSizeFor applies, so BOOL ×1 gives 0 and DINT ×2 gives 4.
		/// </summary>
		public int RegSize
		{
			get
			{
				if (_bitSizes.ContainsKey(Type))
					return _bitSizes[Type] * Count / RegisterWidth;
				throw new Exception(string.Format("SizedData could not find type {0} in dictionary", Type.ToString()));
			}
		}

		public const int RegisterWidth = 16;
		#endregion Properties
	}
}
