/*
 * Places a line's text at one of nine spots: left, center or right along the line, each combined
 * with above, on or below it; Descriptions give the display text.
 */
using System.ComponentModel;

[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
public enum ELineWithTextPosition
{
    [Description("Left above")] LeftAbove,
    [Description("Left")] Left,
    [Description("Left below")] LeftBelow,
    [Description("Center above")] CenterAbove,
    [Description("Center")] Center,
    [Description("Center below")] CenterBelow,
    [Description("Right above")] RightAbove,
    [Description("Right")] Right,
    [Description("Right below")] RightBelow
}
