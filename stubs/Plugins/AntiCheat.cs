// Stands in for the Anti-Cheat Toolkit's obscured value types (CodeStage.AntiCheat.ObscuredTypes).
// A small replacement, not the real library: each type holds its value as it is (no in-memory
// encryption) and converts to and from the plain type, with the operators the game's code uses.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt
	{
		private int value;

		private ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.value;
		}

		public static ObscuredInt operator ++(ObscuredInt input)
		{
			return new ObscuredInt(input.value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt input)
		{
			return new ObscuredInt(input.value - 1);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt && value == ((ObscuredInt)obj).value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredLong
	{
		private long value;

		private ObscuredLong(long value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredLong(long value)
		{
			return new ObscuredLong(value);
		}

		public static implicit operator long(ObscuredLong value)
		{
			return value.value;
		}

		public static ObscuredLong operator ++(ObscuredLong input)
		{
			return new ObscuredLong(input.value + 1);
		}

		public static ObscuredLong operator --(ObscuredLong input)
		{
			return new ObscuredLong(input.value - 1);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredLong && value == ((ObscuredLong)obj).value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredFloat
	{
		private float value;

		private ObscuredFloat(float value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.value;
		}

		public static ObscuredFloat operator ++(ObscuredFloat input)
		{
			return new ObscuredFloat(input.value + 1f);
		}

		public static ObscuredFloat operator --(ObscuredFloat input)
		{
			return new ObscuredFloat(input.value - 1f);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredFloat && value.Equals(((ObscuredFloat)obj).value);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}

		public string ToString(string format)
		{
			return value.ToString(format);
		}
	}

	[Serializable]
	public struct ObscuredDouble
	{
		private double value;

		private ObscuredDouble(double value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredDouble(double value)
		{
			return new ObscuredDouble(value);
		}

		public static implicit operator double(ObscuredDouble value)
		{
			return value.value;
		}

		public static ObscuredDouble operator ++(ObscuredDouble input)
		{
			return new ObscuredDouble(input.value + 1.0);
		}

		public static ObscuredDouble operator --(ObscuredDouble input)
		{
			return new ObscuredDouble(input.value - 1.0);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredDouble && value.Equals(((ObscuredDouble)obj).value);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredBool
	{
		private bool value;

		private ObscuredBool(bool value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.value;
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredBool && value == ((ObscuredBool)obj).value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
