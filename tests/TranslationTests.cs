/*
 * Tests of how Translated turns an Id into text for Statics.Language. They cover the shipped table
 * and each fallback case. The tests set static state, so they run in the "Statics" collection one
 * at a time.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace GALVOTIX.App.Wpf.Encoding.Tests
{
    /// <summary>
    /// The language switch over the shipped Words.json, and the rules of Translated.
    /// </summary>
    [Collection("Statics")]
    public class TranslationTests
    {
        [Fact]
        public void LanguageSwitchReadsTheShippedTable()
        {
            JsonConnection.Path = AppContext.BaseDirectory;
            // Clearing the cached table makes the lookups read the Words.json shipped to the
            // output folder.
            Statics.Words = null;

            Statics.Language = "German";
            Assert.Equal("Datei hinzufügen", "addfile".Translated());

            Statics.Language = "English";
            Assert.Equal("Add file", "addfile".Translated());
        }

        [Fact]
        public void UnknownIdOrLanguageAndEmptyTextsFallBack()
        {
            Statics.Words = new List<Words>
            {
                new Words { Id = "full", English = "Add", German = "Hinzu", French = "Ajouter" },
                new Words { Id = "germanonly", German = "Nur deutsch" }
            };

            Statics.Language = "French";
            Assert.Equal("Ajouter", "full".Translated());
            // An unknown Id gives "ND: " followed by the Id.
            Assert.Equal("ND: missing", "missing".Translated());

            Statics.Language = "Klingon";
            // An unknown language gives back the Id itself.
            Assert.Equal("full", "full".Translated());

            Statics.Language = "Italian";
            // An empty Italian text falls back to English; with English also empty, the German
            // text is used.
            Assert.Equal("Add", "full".Translated());
            Assert.Equal("Nur deutsch", "germanonly".Translated());
        }

        [Fact]
        public void LabelsTranslateTheirIdAtRuntime()
        {
            Statics.Words = new List<Words> { new Words { Id = "password", English = "Password" } };
            Statics.Language = "English";

            // The description is the English text with a colon added: "Password" becomes
            // "Password:".
            Assert.Equal("Password:", new TranslatedDescription { Id = "password" }.Id);
            // The design language serves the designer alone; at runtime the label keeps its text.
            Assert.Equal("Password", new TranslatedLabel("password") { DesignLanguage = "German" }.ProvideValue(null));
        }
    }
}
