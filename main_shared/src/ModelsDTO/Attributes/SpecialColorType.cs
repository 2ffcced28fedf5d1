/*
 * Turns 0xRRGGBB integers into colors whose red, green and blue are each scaled to 0–1, so every
 * color here is written as a hex literal. A table maps tag color ids to colors, and two lookups
 * convert in each direction. Equality is approximate, within 0.01 per channel, and the reverse
 * lookup relies on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace main_shared.ModelsDTO.Attributes
{
	public class SpecialColorType
	{
		public readonly double R;
		public readonly double G;
		public readonly double B;

		private SpecialColorType(double r, double g, double b)
		{
			this.R = r;
			this.G = g;
			this.B = b;
		}

		/// <summary>
		/// Takes one byte per channel and divides it by 255.0. Example: 0x0074a2 gives R 0, G
		/// 116/255 ≈ 0.455 and B 162/255 ≈ 0.635. Bits above the low 24 are dropped by the masks.
		/// </summary>
		private static SpecialColorType FromHex(int hex)
		{
			// Local func shifts and masks:
			int at(int offset)
			{
				return (hex >> offset) & 0xFF;
			}

			return new SpecialColorType(at(0x10) / 255.0, at(0x08) / 255.0, at(0x00) / 255.0);
		}

		/// <summary>
		/// Lets an int literal stand wherever a SpecialColorType is expected, which the table and
		/// the static colors rely on; each conversion creates a new instance.
		/// </summary>
		public static implicit operator SpecialColorType(int hex)
		{
			return SpecialColorType.FromHex(hex);
		}

		// Following class uses hexadecimal integer (four bytes, hex: 0000 0000) to handle colors.
		// for ex: 0xff0000 -> red

		#region Ox colors

		public static readonly Dictionary<OxColorsId, SpecialColorType> OxColorsMapping = new Dictionary<OxColorsId, SpecialColorType>
		{
			{OxColorsId.White, 0xffffff},
			{OxColorsId.Blue,  0x0074a2},
			{OxColorsId.BlueTurquoise, 0x4cb4e7},
			{OxColorsId.Violet, 0xa288d9},
			{OxColorsId.Purple, 0xbf53b6},
			{OxColorsId.Strawberry, 0xff8b9a},
			{OxColorsId.Red, 0xf95e62},
			{OxColorsId.Pink, 0xea60a7},
			{OxColorsId.BrightOrange, 0xff883e},
			{OxColorsId.Yellow, 0xfff166},
			{OxColorsId.Green, 0x73c92d},
			{OxColorsId.IceMint, 0x00cfbb},
			{OxColorsId.Black, 0x615d59},
			{OxColorsId.Lilac, 0xd0b7d5}
		};

		/// <summary>
		/// Returns null when the id is null or not in the table. The enum cast succeeds for any
		/// int, so only the key check rejects unknown ids.
		/// </summary>
		public static SpecialColorType GetOxTagColor(int? colorId)
		{
			if (colorId.HasValue && SpecialColorType.OxColorsMapping.ContainsKey((OxColorsId)colorId))
			{
				return SpecialColorType.OxColorsMapping[(OxColorsId)colorId];
			}

			return null;
		}

		/// <summary>
		/// Falls back to White when no table color matches, including for a null color.
		/// </summary>
		public static OxColorsId GetOxTagColorId(SpecialColorType color)
		{
			// ContainsValue compares through the overridden Equals, so a color within the
			// tolerance counts as present.
			if (SpecialColorType.OxColorsMapping.ContainsValue(color))
			{
				return SpecialColorType.OxColorsMapping.First(p => p.Value.Equals(color)).Key;
			}
			return OxColorsId.White;
		}

		#endregion

		/// <summary>
		/// Depends on red alone, scaled to 0–100 and truncated: 0xff0000 has R 1.0 and hashes to
		/// 100.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)(R * 100.0);
		}

		/// <summary>
		/// A difference of 2 out of 255 (0.0078) still matches, while 3 (0.0118) does not. A null
		/// argument or one of another type gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as SpecialColorType;
			return other != null
				&& Math.Abs(R - other.R) < 0.01
				&& Math.Abs(B - other.B) < 0.01
				&& Math.Abs(G - other.G) < 0.01;
		}

		// App colors
		public static readonly SpecialColorType NavigationBarGray = 0xCFCFCF;

		public static readonly SpecialColorType BackgroundGray = 0xECECEC;

		public static readonly SpecialColorType TileBackground = 0xffffff;

		public static readonly SpecialColorType MeldazaNavyBlue = 0x001478;

        public static readonly SpecialColorType MeldazaLightBlue = 0xB3BCDA;

        public static readonly SpecialColorType MeldazaRedTint = 0xFF3C00;

        public static readonly SpecialColorType BottomIndicationBannerBackground = 0x827F8B;

        public static readonly SpecialColorType Gray = 0x82808C;

		public static readonly SpecialColorType LimeGreen = 0x32CD32;

		public static readonly SpecialColorType DodgerBlue = 0x1E90FF;

		public static readonly SpecialColorType CoralRed = 0xFF7F50;

		public static readonly SpecialColorType MeldazaBlueCyan = 0x05D1CB;

		public static readonly SpecialColorType White = 0xffffff;

		public static readonly SpecialColorType LightGray = 0xEDEDED;

		public static readonly SpecialColorType RevisionGreen = 0x9CCD07;
		public static readonly SpecialColorType RevisionOrange = 0xFFBB33;
		public static readonly SpecialColorType RevisionRed = 0xFF4444;
		public static readonly SpecialColorType RevisionGray = 0xE6E5E8;

		// HomeViewBackgroundColor
		public static readonly SpecialColorType HomeViewBackgroundColor = 0x05D1CB;
		public static readonly SpecialColorType HomeCellBackgroundColor = 0x82E2E0;
		public static readonly SpecialColorType FolderColor = 0xFFDEA4;
		/// <summary>
		/// Same value as FolderColor, so the two compare equal.
		/// </summary>
		public static readonly SpecialColorType DefaultColor = 0xFFDEA4;
		public static readonly SpecialColorType GrayWhiteColor = 0xC3C3C3;
		public static readonly SpecialColorType OnboardingProColor = 0xCBDCDD;
	}
}
