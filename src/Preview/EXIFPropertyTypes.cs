/*
 * Lists the twelve value-type codes an EXIF property can carry, numbered 1 to 12 so a raw code
 * casts straight to a member.
 */
namespace FindIt.Preview
{
	public enum EXIFPropertyTypes
	{
		ExifTypeUnsignedByte		= 1,
		ExifTypeString				= 2,
		ExifTypeUnsignedChar		= 3,
		ExifTypeUnsignedInt			= 4,
		ExifTypeUnsignedRational	= 5,
		ExifTypeSignedByte			= 6,
		ExifTypeUndefined			= 7,
		ExifTypeSignedChar			= 8,
		ExifTypeSignedInt			= 9,
		ExifTypeSignedRational		= 10,
		ExifTypeFloat				= 11,
		ExifTypeDouble				= 12
	}
}
