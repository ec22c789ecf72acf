/*
 * Thin wrappers that send text to the game's message feed through
 * InformationManager.DisplayMessage, each choosing a fixed color. Errors are red, start notices
 * are green, and CommonMessage uses either the caller's color or the default one. The TextObject
 * overloads call ToString and hand the text to the string overload.
 */
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace BloodLust.helpers;

public static class Log
{
    public static Color CurrentColor = TextColor.White;

    public static void CommonMessage(string message)
    {
        InformationManager.DisplayMessage(new InformationMessage(message));
    }

    public static void CommonMessage(TextObject message)
    {
        CommonMessage(message.ToString());
    }

    public static void CommonMessage(string message, Color color)
    {
        InformationManager.DisplayMessage(new InformationMessage(message, color));
    }

    public static void CommonMessage(TextObject message, Color color)
    {
        CommonMessage(message.ToString(), color);
    }

    public static void ErrorMessage(string message)
    {
        InformationManager.DisplayMessage(new InformationMessage(message, TextColor.Red));
    }

    public static void ErrorMessage(TextObject message)
    {
        ErrorMessage(message.ToString());
    }

    public static void StartMessage(TextObject message)
    {
        InformationManager.DisplayMessage(new InformationMessage(message.ToString(), TextColor.Green));
    }

    public static void ShowAllErrorMessage(System.Exception e)
    {
        // Shows two separate red entries, the message first and then the stack trace.
        ErrorMessage(e.Message);
        ErrorMessage(e.StackTrace);
    }
}
