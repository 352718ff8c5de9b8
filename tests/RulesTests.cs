/*
 * Checks rules that run without a scene: settings saved per part under a temporary data path,
 * version comparison, and building EventData from calendar fields.
 */
using System;
using System.IO;
using Google.Apis.Calendar.v3.Data;
using Xunit;
using Version = UpdateManager.Version;

public class RulesTests
{
    [Fact]
    public void SettingsAreSavedByPartAndReadBackWithDefaultsForTheRest()
    {
        // A fresh temporary dataPath ensures no settings exist yet.
        UnityEngine.Application.dataPath = Path.Combine(Path.GetTempPath(), "schoolapp-rules-" + Guid.NewGuid().ToString("N"));
        Assert.False(AccountManager.Settings.Exist());
        AccountManager.settings = AccountManager.Settings.Get();
        Assert.False(AccountManager.Settings.Registered());

        AccountManager.settings.userdata.username = "Anna";
        AccountManager.settings.identity.id = "abc";
        AccountManager.settings.calculator.decimals = 5;
        // Only the userdata part is saved. After reloading, the username is kept while the id and
        // decimals come back as their defaults, empty and 3.
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);

        Assert.True(AccountManager.Settings.Exist());
        AccountManager.settings = AccountManager.Settings.Get();
        Assert.Equal("Anna", AccountManager.settings.userdata.username);
        Assert.Equal("", AccountManager.settings.identity.id);
        Assert.Equal(3, AccountManager.settings.calculator.decimals);

        AccountManager.settings.identity.id = "abc";
        // Saving all writes the identity part too, as identity.json under FpSettings(), after
        // which the settings count as registered.
        AccountManager.Settings.Save(AccountManager.Settings.Type.all, false);
        AccountManager.settings = AccountManager.Settings.Get();
        Assert.True(AccountManager.Settings.Registered());
        Assert.True(File.Exists(Path.Combine(AccountManager.FpSettings(), "identity.json")));
    }

    [Theory]
    [InlineData("1.2.3.4", "2.0.0.0", "(older, major)")]
    [InlineData("1.2.3.4", "1.1.9.9", "(later, minor)")]
    [InlineData("1.2.3.4", "1.2.4.0", "(older, build)")]
    [InlineData("1.2.3.4", "1.2.3.5", "(older, revision)")]
    [InlineData("1.2.3.4", " 1.2.3.4\n", "(equal, none)")]
    public void VersionCompareNamesTheFirstElementThatDiffers(string current, string latest, string expected)
    {
        Assert.Equal(expected, new Version(current).Compare(new Version(latest)).ToString());
    }

    [Fact]
    public void NewEventReadsAllDayDatesTimesAndTheCreatorsName()
    {
        var creator = new Event.CreatorData { Email = "lehrer@schule.example" };
        // All-day events come as date strings with null DateTimes and get hasTime false. A creator
        // with only an email gets the part before @ as display name.
        EventData allDay = CalendarEvent.NewEvent("1", "Ausflug", "", "1", "2026-12-10", null, "2026-12-11", null, creator, null, "", "");
        Assert.Equal(new DateTime(2026, 12, 10), allDay.start);
        Assert.Equal(new DateTime(2026, 12, 11), allDay.end);
        Assert.False(allDay.hasTime);
        Assert.Equal("lehrer", allDay.creator.DisplayName);

        DateTime start = new DateTime(2026, 12, 10, 8, 0, 0);
        // Timed events pass DateTimes, and a given display name is kept.
        EventData timed = CalendarEvent.NewEvent("2", "Test", "", "1", null, start, null, start.AddHours(1), new Event.CreatorData { DisplayName = "Frau M", Email = "m@x" }, null, "", "");
        Assert.True(timed.hasTime);
        Assert.Equal(start.AddHours(1), timed.end);
        Assert.Equal("Frau M", timed.creator.DisplayName);
    }
}
