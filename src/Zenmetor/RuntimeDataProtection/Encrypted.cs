using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Zenmetor.RuntimeDataProtection
{
	/// <summary>
	/// A value (currency, level, stat) that is never held as itself in memory, so a memory scanner
	/// cannot find and change it: its bits are kept XOR-ed with a key drawn anew on every
	/// assignment. It converts to and from T implicitly, so it reads and computes like T; a
	/// default Encrypted holds default(T). Saved by the game's XmlSerializer as the plain value
	/// (&lt;level&gt;5&lt;/level&gt;).
	/// </summary>
	[Serializable]
	public struct Encrypted<T> : IXmlSerializable, IEquatable<Encrypted<T>> where T : unmanaged
	{
		private static readonly Random _random = new Random();

		private ulong _key;
		private ulong _masked;

		public Encrypted(T value)
		{
			// An unmanaged T of up to 8 bytes fits the mask; the types used (int, bool) do.
			ulong key;
			lock (_random)
			{
				key = (ulong)_random.NextInt64();
			}
			_key = key;
			_masked = ToBits(value) ^ key;
		}

		public T Value
		{
			get { return FromBits(_masked ^ _key); }
		}

		private static ulong ToBits(T value)
		{
			ulong bits = 0;
			Unsafe.As<ulong, T>(ref bits) = value;
			return bits;
		}

		private static T FromBits(ulong bits)
		{
			return Unsafe.As<ulong, T>(ref bits);
		}

		public static implicit operator Encrypted<T>(T value)
		{
			return new Encrypted<T>(value);
		}

		public static implicit operator T(Encrypted<T> encrypted)
		{
			return encrypted.Value;
		}

		public bool Equals(Encrypted<T> other)
		{
			return Value.Equals(other.Value);
		}

		public override bool Equals(object obj)
		{
			if (obj is Encrypted<T>)
			{
				return Equals((Encrypted<T>)obj);
			}
			return obj is T && Value.Equals((T)obj);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			string text = reader.ReadElementContentAsString();
			this = new Encrypted<T>((T)Convert.ChangeType(text.Trim(), typeof(T), CultureInfo.InvariantCulture));
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteString(Convert.ToString(Value, CultureInfo.InvariantCulture));
		}
	}
}
