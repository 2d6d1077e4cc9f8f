/*
 * Holds TextMesh Pro text-layout types: overflow, masking, texture-mapping and render-mode enums.
 * Small structs record page bounds, sprite positions and rich-text tag attributes by index and
 * hash code rather than by string.
 */
namespace TMPro
{
	public enum Compute_DistanceTransform_EventTypes
	{
		Processing = 0,
		Completed = 1
	}

	public enum MaskingOffsetMode
	{
		Percentage = 0,
		Pixel = 1
	}

	public enum MaskingTypes
	{
		MaskOff = 0,
		MaskHard = 1,
		MaskSoft = 2
	}

	/// <summary>
	/// The character indices mark the first and last character on a page; ascender, baseLine and
	/// descender give its vertical metrics.
	/// </summary>
	public struct TMP_PageInfo
	{
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public float ascender;
		public float baseLine;
		public float descender;
	}

	public struct TMP_SpriteInfo
	{
		public int spriteIndex;
		public int characterIndex;
		public int vertexIndex;
	}

	public enum TMP_TextElementType
	{
		Character = 0,
		Sprite = 1
	}

	public struct TagAttribute
	{
		public int startIndex;
		public int length;
		public int hashCode;
	}

	/// <summary>
	/// Values are distinct bits (1, 2, 4), so they combine without overlap: 1 | 2 gives 3.
	/// </summary>
	public enum TagType
	{
		None = 0,
		NumericalValue = 1,
		StringValue = 2,
		ColorValue = 4
	}

	public enum TagUnits
	{
		Pixels = 0,
		FontUnits = 1,
		Percentage = 2
	}

	public enum TextOverflowModes
	{
		Overflow = 0,
		Ellipsis = 1,
		Masking = 2,
		Truncate = 3,
		ScrollRect = 4,
		Page = 5
	}

	public enum TextRenderFlags
	{
		Render = 0,
		DontRender = 1,
		GetPreferredSizes = 2
	}

	public enum TextureMappingOptions
	{
		Character = 0,
		Line = 1,
		Paragraph = 2,
		MatchAspect = 3
	}

	public struct XML_TagAttribute
	{
		public int nameHashCode;
		public int valueStartIndex;
		public int valueDecimalIndex;
		public int valueLength;
		public int valueHashCode;
	}
}
