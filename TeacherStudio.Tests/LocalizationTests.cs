using DrateTo.TeacherStudio.Localization;
using Xunit;

namespace TeacherStudio.Tests
{
    [Collection("HOME")]
    public class LocalizationTests
    {
        [Fact]
        public void SwitchingToGermanServesGermanTextsFromTablesAndProperties()
        {
            try
            {
                // The language is switched on a shared instance, and both the static Resources
                // properties and the instance properties follow it.
                ResourcesInstance.Instance.SetLanguage("de-DE");
                Assert.Equal("Kurs/Klasse hinzufügen", Resources.AddCourse);
                Assert.Equal("Kursbuch", LocalizedStrings.LocalizedResourcesInstance.ExcelExportIncludeCourseBook);

                ResourcesInstance.Instance.SetLanguage("en");
                Assert.Equal("Add course", Resources.AddCourse);
                Assert.Equal("Course book", ResourcesInstance.Instance.ExcelExportIncludeCourseBook);
            }
            finally
            {
                // The language is set back to English even on failure, since the setting outlives
                // this test.
                ResourcesInstance.Instance.SetLanguage("en");
            }
        }
    }
}
