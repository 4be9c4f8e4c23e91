/*
 * Three kinds of text node: static text, placeholder, content placeholder.
 */
namespace Assets.External.Localization.Scripts.Localization.Data
{
    public enum TextNodeType
    {
        StaticText,
        Placeholder,
        ContentPlaceholder
    }
}
