namespace DrateTo.ServiceInterfaces.Sharepoint;

// Microsoft Graph site, team and group responses. Only Teams is read so far; the others are
// returned as they are.

public class Site
{
    public string Id { get; set; }
}

public class Organization
{
}

public class Column
{
}

public class Items
{
}

public class SharepointLists
{
}

public class Group
{
}

public class Teams
{
    public List<Team> Value { get; set; }
}

public class Team
{
    public string Id { get; set; }
}
