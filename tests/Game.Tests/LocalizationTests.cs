using System;
using System.IO;
using DALRARA.SwitchBlade.LocalizationTools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class LocalizationTests
    {
        static readonly (string key, string category)[] KeysTheCodeNames =
        {
            ("forfeit_confirm", "ui"), ("message_release", "ui"), ("message_loadoutMaxed", "ui"), ("message_notEnoughCoins", "ui"),
            ("message_slugBought", "ui"), ("message_storeReminder", "ui"), ("button_startChapter", "ui"), ("button_resumeChapter", "ui"),
            ("button_replayChapter", "ui"), ("button_startPatrol", "ui"), ("button_resumePatrol", "ui"), ("UnidentifiedSlug", "menu"),
            ("tier_common", "slug_tiers"), ("tier_uncommon", "slug_tiers"), ("tier_rare", "slug_tiers"),
        };

        [Fact]
        public void LocalizedTextShowsItsKeyInTheSystemLanguage()
        {
            TestHost.Boot();
            var text = new GameObject("Label").AddComponent<Text>();
            text.text = "message_release";
            var localized = text.gameObject.AddComponent<LocalizedText>();
            localized.Text = text;
            localized.Category = LocalizedTextCategory.ui;
            EngineLoop.RunFrame();
            Assert.Equal("Release this slug?", text.text);
            Assert.Empty(EngineLoop.Exceptions);

            var service = TestHost.Resolve<LocalizationService>();
            try
            {
                Application.systemLanguage = SystemLanguage.French;
                Assert.Equal("fr-CA", TestHost.Resolve<ILanguageService>().LanguageCode);
                Assert.Equal("Relâcher cette limace?", service.GetLocalizedString("message_release", "ui"));
                foreach (var (key, category) in KeysTheCodeNames) Assert.NotEqual(key, service.GetLocalizedString(key, category));
            }
            finally { Application.systemLanguage = SystemLanguage.English; }
            foreach (var (key, category) in KeysTheCodeNames) Assert.NotEqual(key, service.GetLocalizedString(key, category));
        }

        [Fact]
        public void AnUnknownKeyOrCategoryOrLanguageFallsBack()
        {
            TestHost.Boot();
            var service = TestHost.Resolve<LocalizationService>();
            Assert.Equal("no_such_key", service.GetLocalizedString("no_such_key", "ui"));
            Assert.Equal("tier_rare", service.GetLocalizedString("tier_rare", "ui"));
            try
            {
                Application.systemLanguage = (SystemLanguage)6; // German, which the mapper does not name
                Assert.Equal("Rare", service.GetLocalizedString("tier_rare", "slug_tiers"));
            }
            finally { Application.systemLanguage = SystemLanguage.English; }
        }

        [Fact]
        public void ErrorAlertsUseTheExceptionsEntryElseTheGenericOne()
        {
            TestHost.Start();
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", "TestLocalization");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Errors.xml"),
                "<Messages><Error ID=\"default\"><generic><message>Something went wrong.</message><title>Oops</title><cancel>OK</cancel></generic>" +
                "<system.timeoutexception><message>The server took too long.</message></system.timeoutexception></Error></Messages>");
            File.WriteAllText(Path.Combine(folder, "NoGeneric.xml"), "<Messages><Error ID=\"default\"></Error></Messages>");
            File.WriteAllText(Path.Combine(folder, "NoCancel.xml"), "<Messages><Error ID=\"default\"><generic><message>Lost.</message><title>Oops</title></generic></Error></Messages>");

            var parser = new LocalizationErrorXMLParser(new LocalizationXMLDocProvider("TestLocalization/Errors"));
            var timeout = parser.GetErrorAlertData(new TimeoutException());
            Assert.Equal(("Oops", "The server took too long.", "OK"), (timeout.title, timeout.message, timeout.cancelMessage));
            var other = parser.GetErrorAlertData(new InvalidOperationException());
            Assert.Equal(("Oops", "Something went wrong.", "OK"), (other.title, other.message, other.cancelMessage));

            var undefined = new LocalizationErrorXMLParser(new LocalizationXMLDocProvider("TestLocalization/NoGeneric")).GetErrorAlertData(new TimeoutException());
            Assert.Equal(("~titleUndefined", "~messageUndefined", "~cancelUndefined"), (undefined.title, undefined.message, undefined.cancelMessage));
            var noCancel = new LocalizationErrorXMLParser(new LocalizationXMLDocProvider("TestLocalization/NoCancel")).GetErrorAlertData(new TimeoutException());
            Assert.Equal(("Oops", "Lost.", "~cancelUndefined"), (noCancel.title, noCancel.message, noCancel.cancelMessage));
        }
    }
}
