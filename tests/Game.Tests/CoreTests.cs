/*
 * Tests Core pieces without a game scene. Language parsing turns nested tables into dotted keys.
 * TextManager looks strings up. The Arabic wrap reverses the order of a label's lines.
 * Notifications survive a round trip through a Hashtable, and notification events reach their
 * subscribers.
 */
using System.Collections;
using Core.Localisation;
using Core.Notifications;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests : GameTest
{
    private static LocalisedLanguage Parse()
    {
        // The Hashtables have the shape a parsed JSON language file would give: version, locale
        // and a nested "text" table.
        Hashtable menu = new Hashtable { { "title", "Tens" }, { "tips", new ArrayList { "a", "b" } } };
        Hashtable data = new Hashtable { { "version", 3 }, { "locale", "en" }, { "text", new Hashtable { { "menu", menu }, { "ok", "OK" } } } };
        LocalisedLanguage language = new LocalisedLanguage();
        language.ParseJsonData(data);
        return language;
    }

    [Fact]
    public void LanguageAnswersDottedKeysAndLists()
    {
        LocalisedLanguage language = Parse();
        // Nested tables under "text" are flattened into dotted keys, so the title sits under
        // "menu.title".
        Assert.Equal("Tens", language.GetString("menu.title"));
        Assert.Equal("OK", language.GetString("ok"));
        // A list goes into Arrays under its dotted key. It is not a string, so GetString on
        // "menu.tips" below gives null.
        Assert.Equal(new[] { "a", "b" }, language.Arrays["menu.tips"]);
        Assert.Null(language.GetString("menu.missing"));
        Assert.Null(language.GetString("menu.tips"));
    }

    [Fact]
    public void TextManagerReadsTheLanguageFile()
    {
        Assert.Equal("OK", TextManager.Get("Android.Okay"));
    }

    private static Text Label(float width)
    {
        // The label's width comes from its RectTransform's sizeDelta, and the wrap reads it from
        // there.
        Text text = new GameObject("Label").AddComponent<Text>();
        ((RectTransform)text.transform).sizeDelta = new Vector2(width, 40);
        return text;
    }

    [Fact]
    public void ArabicWrapTakesLinesFromTheEnd()
    {
        // The language code is a static value. The finally block sets it back to "en" so later
        // tests do not wrap in Arabic.
        DeviceSettingsManager.s_languageCode = "ar";
        try
        {
            Text text = Label(150);
            text.ArabicLeftCarriageReturn("aaaa bbbb cccc dddd eeee ffff");
            // Each line holds two words, and the lines are written from the last one to the first.
            // Every line moved up from below starts with the space that followed its last word.
            Assert.Equal(" eeee ffff\n cccc dddd\naaaa bbbb", text.text);
        }
        finally
        {
            DeviceSettingsManager.s_languageCode = "en";
        }
    }

    [Fact]
    public void OtherLanguagesSetTheTextUnchanged()
    {
        // With the default language the string is set as given, with no wrapping and no
        // reordering.
        Text text = Label(150);
        text.ArabicLeftCarriageReturn("aaaa bbbb cccc dddd eeee ffff");
        Assert.Equal("aaaa bbbb cccc dddd eeee ffff", text.text);
    }

    [Fact]
    public void NotificationRoundTripsAndEventsReachSubscribers()
    {
        // The item and location read back from GetHashtable are what the constructor reads to
        // rebuild the notification.
        Notification copy = new Notification(new Notification("coins", "shop").GetHashtable());
        Assert.Equal("coins", copy.item);
        Assert.Equal("shop", copy.location);

        // This send happens before any handler is added and must complete without a subscriber.
        NotificationEvents.SendUnseenMessagesEvent("inbox", 2);
        string got = null;
        NotificationEvents.UnseenMessagesDelegate handler = (location, num) => got = location + num;
        NotificationEvents.SendUnseenMessages += handler;
        NotificationEvents.SendUnseenMessagesEvent("inbox", 2);
        NotificationEvents.SendUnseenMessages -= handler;
        Assert.Equal("inbox2", got);
        // Each send is logged, and the log is checked after the handler has been removed again.
        Assert.Contains("Event Unseen Messages Sent inbox, 2", Log());
    }
}
