// Stand-in for UnityEngine.UIElements' inline style (IStyle and the Style* value types), written from the project's calls.
namespace UnityEngine.UIElements
{
    public enum StyleKeyword { Undefined, Null, Auto, None, Initial }
    public enum DisplayStyle { Flex, None }
    public enum LengthUnit { Pixel, Percent }

    public class IStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleBackground backgroundImage { get; set; }
        public StyleColor unityBackgroundImageTintColor { get; set; }
        public StyleColor backgroundColor { get; set; }
        public StyleColor color { get; set; }
        public StyleLength width { get; set; }
        public StyleLength height { get; set; }
        public StyleLength marginLeft { get; set; }
        public StyleLength marginRight { get; set; }
        public StyleFloat flexShrink { get; set; }
        public StyleFloat flexGrow { get; set; }
        public StyleFloat opacity { get; set; }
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

        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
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
        public StyleLength(Length v) => value = v;
        public StyleLength(StyleKeyword k) => keyword = k;
        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength(k);
    }

    public struct StyleFloat
    {
        public float value;
        public StyleKeyword keyword;

        public StyleFloat(float v) => value = v;
        public StyleFloat(StyleKeyword k) => keyword = k;
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat(k);
    }

    public struct StyleColor
    {
        public Color value;
        public StyleKeyword keyword;

        public StyleColor(Color v) => value = v;
        public StyleColor(StyleKeyword k) => keyword = k;
        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword k) => new StyleColor(k);
    }

    public struct StyleBackground
    {
        public Background value;
        public StyleKeyword keyword;

        public StyleBackground(Sprite v) => value = Background.FromSprite(v);
        public StyleBackground(Background v) => value = v;
        public StyleBackground(StyleKeyword k) => keyword = k;
        public static implicit operator StyleBackground(Sprite v) => new StyleBackground(v);
        public static implicit operator StyleBackground(Background v) => new StyleBackground(v);
        public static implicit operator StyleBackground(StyleKeyword k) => new StyleBackground(k);
    }

    public struct StyleEnum<T> where T : struct, System.IConvertible
    {
        public T value;
        public StyleKeyword keyword;

        public StyleEnum(T v) => value = v;
        public StyleEnum(StyleKeyword k) => keyword = k;
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T>(k);
    }
}
