/*
 * Packs an RGBA color into the single 32-bit Value. Red is in the lowest byte, then green, then
 * blue, with alpha in the highest byte. Each channel is exposed as a byte property that reads or
 * rewrites only its own eight bits. Constructors build Value from bytes, from floats in the 0 to 1
 * range, from another color plus a new alpha, or from a "#RRGGBB" or "#AARRGGBB" string whose red
 * and blue bytes are swapped into this order. The named static colors are prebuilt packed values,
 * and the operators and Premul work channel by channel through the byte properties.
 */
using System;
using System.Runtime.InteropServices;

namespace Branonia.Framework.Mathematics
{
	/// <summary>
	/// Sequential layout with Pack = 1 makes each color exactly the four bytes of Value, and on
	/// little-endian hardware those bytes lie in memory as R, G, B, A.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct Color
	{
		/// <summary>
		/// Both transparent colors are the zero value, with all four channels 0, which is also what
		/// default(Color) holds.
		/// </summary>
		public static Color TransparentBlack = new Color(0);

		public static Color Transparent = new Color(0);

		/// <summary>
		/// Each named color is a ready-packed Value with alpha in the top byte, so the literals
		/// read as A, B, G, R from high byte to low.
		/// </summary>
		public static Color AliceBlue = new Color(4294965488u);

		public static Color AntiqueWhite = new Color(4292340730u);

		public static Color Aqua = new Color(4294967040u);

		public static Color Aquamarine = new Color(4292149119u);

		public static Color Azure = new Color(4294967280u);

		public static Color Beige = new Color(4292670965u);

		public static Color Bisque = new Color(4291093759u);

		public static Color Black = new Color(4278190080u);

		public static Color BlanchedAlmond = new Color(4291685375u);

		public static Color Blue = new Color(4294901760u);

		public static Color BlueViolet = new Color(4293012362u);

		public static Color Brown = new Color(4280953509u);

		public static Color BurlyWood = new Color(4287084766u);

		public static Color CadetBlue = new Color(4288716383u);

		public static Color Chartreuse = new Color(4278255487u);

		public static Color Chocolate = new Color(4280183250u);

		public static Color Coral = new Color(4283465727u);

		public static Color CornflowerBlue = new Color(4293760356u);

		public static Color Cornsilk = new Color(4292671743u);

		public static Color Crimson = new Color(4282127580u);

		public static Color Cyan = new Color(4294967040u);

		public static Color DarkBlue = new Color(4287299584u);

		public static Color DarkCyan = new Color(4287335168u);

		public static Color DarkGoldenrod = new Color(4278945464u);

		public static Color DarkGray = new Color(4289309097u);

		public static Color DarkGreen = new Color(4278215680u);

		public static Color DarkKhaki = new Color(4285249469u);

		public static Color DarkMagenta = new Color(4287299723u);

		public static Color DarkOliveGreen = new Color(4281297749u);

		public static Color DarkOrange = new Color(4278226175u);

		public static Color DarkOrchid = new Color(4291572377u);

		public static Color DarkRed = new Color(4278190219u);

		public static Color DarkSalmon = new Color(4286224105u);

		public static Color DarkSeaGreen = new Color(4287347855u);

		public static Color DarkSlateBlue = new Color(4287315272u);

		public static Color DarkSlateGray = new Color(4283387695u);

		public static Color DarkTurquoise = new Color(4291939840u);

		public static Color DarkViolet = new Color(4292018324u);

		public static Color DeepPink = new Color(4287829247u);

		public static Color DeepSkyBlue = new Color(4294950656u);

		public static Color DimGray = new Color(4285098345u);

		public static Color DodgerBlue = new Color(4294938654u);

		public static Color Firebrick = new Color(4280427186u);

		public static Color FloralWhite = new Color(4293982975u);

		public static Color ForestGreen = new Color(4280453922u);

		public static Color Fuchsia = new Color(4294902015u);

		public static Color Gainsboro = new Color(4292664540u);

		public static Color GhostWhite = new Color(4294965496u);

		public static Color Gold = new Color(4278245375u);

		public static Color Goldenrod = new Color(4280329690u);

		public static Color Gray = new Color(4286611584u);

		public static Color Green = new Color(4278222848u);

		public static Color GreenYellow = new Color(4281335725u);

		public static Color Honeydew = new Color(4293984240u);

		public static Color HotPink = new Color(4290013695u);

		public static Color IndianRed = new Color(4284243149u);

		public static Color Indigo = new Color(4286709835u);

		public static Color Ivory = new Color(4293984255u);

		public static Color Khaki = new Color(4287424240u);

		public static Color Lavender = new Color(4294633190u);

		public static Color LavenderBlush = new Color(4294308095u);

		public static Color LawnGreen = new Color(4278254716u);

		public static Color LemonChiffon = new Color(4291689215u);

		public static Color LightBlue = new Color(4293318829u);

		public static Color LightCoral = new Color(4286611696u);

		public static Color LightCyan = new Color(4294967264u);

		public static Color LightGoldenrodYellow = new Color(4292016890u);

		public static Color LightGray = new Color(4292072403u);

		public static Color LightGreen = new Color(4287688336u);

		public static Color LightPink = new Color(4290885375u);

		public static Color LightSalmon = new Color(4286226687u);

		public static Color LightSeaGreen = new Color(4289376800u);

		public static Color LightSkyBlue = new Color(4294626951u);

		public static Color LightSlateGray = new Color(4288252023u);

		public static Color LightSteelBlue = new Color(4292789424u);

		public static Color LightYellow = new Color(4292935679u);

		public static Color Lime = new Color(4278255360u);

		public static Color LimeGreen = new Color(4281519410u);

		public static Color Linen = new Color(4293325050u);

		public static Color Magenta = new Color(4294902015u);

		public static Color Maroon = new Color(4278190208u);

		public static Color MediumAquamarine = new Color(4289383782u);

		public static Color MediumBlue = new Color(4291624960u);

		public static Color MediumOrchid = new Color(4292040122u);

		public static Color MediumPurple = new Color(4292571283u);

		public static Color MediumSeaGreen = new Color(4285641532u);

		public static Color MediumSlateBlue = new Color(4293814395u);

		public static Color MediumSpringGreen = new Color(4288346624u);

		public static Color MediumTurquoise = new Color(4291613000u);

		public static Color MediumVioletRed = new Color(4286911943u);

		public static Color MidnightBlue = new Color(4285536537u);

		public static Color MintCream = new Color(4294639605u);

		public static Color MistyRose = new Color(4292994303u);

		public static Color Moccasin = new Color(4290110719u);

		public static Color NavajoWhite = new Color(4289584895u);

		public static Color Navy = new Color(4286578688u);

		public static Color OldLace = new Color(4293326333u);

		public static Color Olive = new Color(4278222976u);

		public static Color OliveDrab = new Color(4280520299u);

		public static Color Orange = new Color(4278232575u);

		public static Color OrangeRed = new Color(4278207999u);

		public static Color Orchid = new Color(4292243674u);

		public static Color PaleGoldenrod = new Color(4289390830u);

		public static Color PaleGreen = new Color(4288215960u);

		public static Color PaleTurquoise = new Color(4293848751u);

		public static Color PaleVioletRed = new Color(4287852763u);

		public static Color PapayaWhip = new Color(4292210687u);

		public static Color PeachPuff = new Color(4290370303u);

		public static Color Peru = new Color(4282353101u);

		public static Color Pink = new Color(4291543295u);

		public static Color Plum = new Color(4292714717u);

		public static Color PowderBlue = new Color(4293320880u);

		public static Color Purple = new Color(4286578816u);

		public static Color Red = new Color(4278190335u);

		public static Color RosyBrown = new Color(4287598524u);

		public static Color RoyalBlue = new Color(4292962625u);

		public static Color SaddleBrown = new Color(4279453067u);

		public static Color Salmon = new Color(4285694202u);

		public static Color SandyBrown = new Color(4284523764u);

		public static Color SeaGreen = new Color(4283927342u);

		public static Color SeaShell = new Color(4293850623u);

		public static Color Sienna = new Color(4281160352u);

		public static Color Silver = new Color(4290822336u);

		public static Color SkyBlue = new Color(4293643911u);

		public static Color SlateBlue = new Color(4291648106u);

		public static Color SlateGray = new Color(4287660144u);

		public static Color Snow = new Color(4294638335u);

		public static Color SpringGreen = new Color(4286578432u);

		public static Color SteelBlue = new Color(4290019910u);

		public static Color Tan = new Color(4287411410u);

		public static Color Teal = new Color(4286611456u);

		public static Color Thistle = new Color(4292394968u);

		public static Color Tomato = new Color(4282868735u);

		public static Color Turquoise = new Color(4291878976u);

		public static Color Violet = new Color(4293821166u);

		public static Color Wheat = new Color(4289978101u);

		public static Color White = new Color(4294967295u);

		public static Color WhiteSmoke = new Color(4294309365u);

		public static Color Yellow = new Color(4278255615u);

		public static Color YellowGreen = new Color(4281519514u);

		/// <summary>
		/// Bits 0-7 hold red, 8-15 green, 16-23 blue and 24-31 alpha, so 0xFF0000FF is opaque red.
		/// </summary>
		public uint Value;

		public byte B
		{
			get
			{
				// Shifting right by 16 and casting to byte keeps bits 16-23 and drops the alpha
				// above them.
				return (byte)(Value >> 16);
			}
			set
			{
				// The mask clears bits 16-23 and keeps the other channels before the new blue is
				// shifted in, so Value 0xFF112233 with B = 0xAA becomes 0xFFAA2233.
				Value = (0xFF00FFFF & Value) | ((uint)value << 16);
			}
		}

		public byte G
		{
			get
			{
				return (byte)(Value >> 8);
			}
			set
			{
				// Same masking scheme as the blue setter, applied to bits 8-15.
				Value = (0xFFFF00FF & Value) | ((uint)value << 8);
			}
		}

		public byte R
		{
			get
			{
				// The cast keeps only the lowest byte, which is red.
				return (byte)Value;
			}
			set
			{
				// No shift is needed because red occupies the lowest byte; the mask clears it so
				// the old red cannot bleed into the new one.
				Value = (0xFFFFFF00 & Value) | value;
			}
		}

		public byte A
		{
			get
			{
				return (byte)(Value >> 24);
			}
			set
			{
				// Clears the top byte and shifts the new alpha in, leaving red, green and blue
				// untouched.
				Value = (0x00FFFFFF & Value) | ((uint)value << 24);
			}
		}

		public Color(uint value)
		{
			// Stores an already packed value unchanged, so a literal must be written in A, B, G, R
			// order from high byte to low, for example 0xFF0000FF for opaque red.
			Value = value;
		}

		/// <summary>
		/// Opaque shorthand: alpha is fixed at 255.
		/// </summary>
		public Color(byte r, byte g, byte b) : this(r,g,b,255)
		{
			
		}

		public Color(Color rgb, byte a)
		{
			// Takes red, green and blue from rgb and replaces only the alpha; the shifted channels
			// occupy disjoint bits, so the additions act like bitwise ORs.
			Value = ((uint)a << 24) + ((uint)rgb.B << 16) + ((uint)rgb.G << 8) + rgb.R;
		}

		public Color(byte r, byte g, byte b, byte a)
		{
			// Packs the bytes as A, B, G, R from high to low, so (0x11, 0x22, 0x33, 0x44) gives
			// 0x44332211.
			Value = ((uint)a << 24) + ((uint)b << 16) + ((uint)g << 8) + r;
		}

		/// <summary>
		/// Each float is multiplied by 255 and truncated, so 1.0 gives 255 and 0.5 gives 127; only
		/// inputs from 0 to 1 map onto the byte range.
		/// </summary>
		public Color(float r, float g, float b, float a) : this((byte)(r * 255), (byte)(g * 255), (byte)(b * 255), (byte)(a * 255))
		{
			
		}

		public Color(String value)
		{
			// Value starts at zero, so a null string, one without a leading '#', or one whose
			// trimmed length is neither 7 nor 9 yields transparent black.
			Value = 0;
			if (value != null)
			{
				string v = value.Trim();
				if (v.Length > 0 && v[0] == '#')
				{
					// Seven characters means '#RRGGBB'. Alpha is forced to 0xFF because the text
					// carries none, and non-hex digits make Convert.ToUInt32 throw a
					// FormatException.
					if (v.Length == 7)
					{
						v = v.Remove(0, 1);
						Value = Convert.ToUInt32(v, 16) | 0xff000000u;
					}

					// Nine characters means '#AARRGGBB'. When the seven-character branch ran it
					// left v with six characters, so at most one of the two branches applies.
					if (v.Length == 9)
					{
						v = v.Remove(0, 1);
						Value = Convert.ToUInt32(v, 16);
					}
				}
			}

			// Parsed text leaves blue in the low byte and red in bits 16-23, the reverse of this
			// struct's layout, so red and blue are swapped while alpha and green stay in place.
			// For example, '#112233' parses to 0xFF112233 and ends as 0xFF332211, giving R 0x11, G
			// 0x22 and B 0x33.
			uint b = Value & 0xff;
			uint g = (Value >> 8) & 0xff;
			uint r = (Value >> 16) & 0xff;

			Value &= 0xff000000;
			Value |= b << 16;
			Value |= g << 8;
			Value |= r;
		}

		public static Color operator *(Color a, Color b)
		{
			// Multiplies channel by channel in int and divides by 256 with the shift, so channels
			// of 255 and 128 give 127.
			return new Color((byte)((a.R * b.R) >> 8), (byte)((a.G * b.G) >> 8), (byte)((a.B * b.B) >> 8), (byte)((a.A * b.A) >> 8));
		}

		public static Color operator *(Color a, float k)
		{
			// Scales every channel, alpha included, and truncates toward zero, so R 255 with k 0.5
			// gives 127.
			return new Color((byte)(a.R * k), (byte)(a.G * k), (byte)(a.B * k), (byte)(a.A * k));
		}

		public static Color operator +(Color a, Color b)
		{
			// Adds per channel, alpha included, and casts the int sum to byte. In the default
			// unchecked context this wraps rather than clamps, so 200 + 100 gives 44.
			return new Color((byte)(a.R + b.R), (byte)(a.G + b.G), (byte)(a.B + b.B), (byte)(a.A + b.A));
		}

		public Color Premul()
		{
			// Multiplies red, green and blue by alpha and divides by 256, keeping alpha itself. So
			// R 200 with A 128 gives 100, and a fully transparent color ends with all channels
			// zero.
			return new Color((byte)((R * A) >> 8), (byte)((G * A) >> 8), (byte)((B * A) >> 8), A);
		}
	}
}
