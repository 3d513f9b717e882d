/*
 * Serializable image URL, message, button link and button label for an unsupported-screen view.
 */
using System;

[Serializable]
public class UnsupportedScreenData
{
    public string ImageUrl;
    public string Text;
    public string ButtonUrl;
    public string ButtonText;
}
