// Stand-in for UnityEngine.UIElements' inline style (IStyle and the Style* value types), written from the project's calls.
namespace UnityEngine.UIElements
{
    public enum StyleKeyword { Auto }
    public enum DisplayStyle { Flex, None }
    public enum LengthUnit { Pixel }

    /// <summary>
    /// IStyle is an interface in UIElements. Here it is a class whose properties only store what is
    /// assigned, with no effect on layout or drawing.
    /// </summary>
    public class IStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleBackground backgroundImage { get; set; }
        public StyleColor unityBackgroundImageTintColor { get; set; }
        public StyleLength height { get; set; }
        public StyleLength marginLeft { get; set; }
        public StyleFloat flexShrink { get; set; }
    }

    public struct Length
    {
        public float value;
        public LengthUnit unit;

        public Length(float value, LengthUnit unit = LengthUnit.Pixel)
        {
            this.value = value;
            this.unit = unit;
        }

        public static implicit operator Length(float value) => new Length(value);
    }

    public struct Background
    {
        public Sprite sprite;

        public static Background FromSprite(Sprite s) => new Background { sprite = s };
    }

    public struct StyleLength
    {
        public Length value;
        public StyleKeyword keyword;

        public StyleLength(float v) => value = v;
        public StyleLength(StyleKeyword k) => keyword = k;
        public static implicit operator StyleLength(float v) => new StyleLength(v);
    }

    public struct StyleFloat
    {
        public float value;

        public StyleFloat(float v) => value = v;
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
    }

    public struct StyleColor
    {
        public Color value;

        public StyleColor(Color v) => value = v;
    }

    public struct StyleBackground
    {
        public Background value;

        public StyleBackground(Sprite v) => value = Background.FromSprite(v);
    }

    public struct StyleEnum<T> where T : struct, System.IConvertible
    {
        public T value;

        public StyleEnum(T v) => value = v;
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
    }
}
