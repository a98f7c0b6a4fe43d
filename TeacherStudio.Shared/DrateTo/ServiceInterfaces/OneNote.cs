using System.Text.Json.Serialization;

namespace DrateTo.ServiceInterfaces;

// Microsoft Graph OneNote responses. Refit reads them with System.Text.Json web defaults, so
// names match the camelCase JSON without attributes.

public class Notebooks
{
    public List<Notebook> Value { get; set; }
}

public class Notebook
{
    public string Id { get; set; }

    public string DisplayName { get; set; }

    public List<OneNoteSection> Sections { get; set; }

    /// <summary>Section groups come back with the same id and name fields as sections.</summary>
    public List<OneNoteSection> SectionGroups { get; set; }

    /// <summary>Set by OneNoteService, not by Graph; kept in the cached hierarchy.</summary>
    public bool IsTeamsNotebook { get; set; }

    public string TeamsId { get; set; }

    public bool IsSiteNotebook { get; set; }

    public string SiteId { get; set; }
}

public class Sections
{
    public List<OneNoteSection> Value { get; set; }

    [JsonPropertyName("@odata.nextLink")]
    public string? NextLink { get; set; }
}

public class OneNoteSection
{
    public string Id { get; set; }

    public string DisplayName { get; set; }
}

public class Pages
{
    public List<OneNotePage> Value { get; set; }

    [JsonPropertyName("@odata.nextLink")]
    public string? NextLink { get; set; }
}

public class OneNotePage
{
    public string Id { get; set; }

    public string Title { get; set; }

    public PageLinks Links { get; set; }
}

public class PageLinks
{
    public ExternalLink OneNoteClientUrl { get; set; }
}

public class ExternalLink
{
    public string Href { get; set; }
}

/// <summary>No member of the preview response is read yet.</summary>
public class PagePreview
{
}
