/*
 * Numbers the RGBA channels 0 to 3 and the HSV components 4 to 6.
 */
namespace HsvColorPicker
{
public enum ColorParamType
{
Red = 0,
Green = 1,
Blue = 2,
Alpha = 3,
Hue = 4,
Saturation = 5,
Value = 6
}
}
