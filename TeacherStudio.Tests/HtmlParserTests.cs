using DrateTo.Common.Services;
using Xunit;

namespace TeacherStudio.Tests;

public class HtmlParserTests
{
    [Fact]
    public void GetAllTags_GivesEachTagsAttributesAsWritten()
    {
        var html = "<html><body><p>x</p>"
            + "<img width=\"320\" src=\"https://graph.example/siteCollections/1/resources/a?publicAuth=true&amp;x=1\" data-src-type=\"image/png\" />"
            + "<IMG alt='b' src=https://graph.example/b>"
            + "<object data-attachment=\"Plan.docx\" type=\"application/msword\" data=\"https://graph.example/c\" />"
            + "</body></html>";
        var parser = new HtmlParserService();

        // Tag names match regardless of case, so <IMG> counts as an image.
        var images = parser.GetAllTags("img", html);
        var objects = parser.GetAllTags("object", html);

        Assert.Equal(2, images.Count);
        // Values come back as written: &amp; is not decoded, and single-quoted and unquoted values
        // are read too.
        Assert.Equal("https://graph.example/siteCollections/1/resources/a?publicAuth=true&amp;x=1", images[0]["src"]);
        Assert.Equal("image/png", images[0]["data-src-type"]);
        Assert.Equal("https://graph.example/b", images[1]["src"]);
        // An absent attribute has no key at all, rather than an empty value.
        Assert.False(images[1].ContainsKey("data-src-type"));
        Assert.Equal("Plan.docx", Assert.Single(objects)["data-attachment"]);
        Assert.Empty(parser.GetAllTags("a", html));
    }
}
