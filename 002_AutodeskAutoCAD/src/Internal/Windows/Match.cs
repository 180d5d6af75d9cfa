namespace Autodesk.AutoCAD.Internal.Windows
{
    // Define an enumeration for match type
    //
    internal enum MatchType
    {
        // This has the highest priority of entries in
        // cmdnameslist, corresponding to a match entry

        BestMatch = 1,

        // This has the next priority and corresponds to a
        // regular entry match in cmd file
        //
        NormalMatch = 2,

        // This has the third priority and corresponds to a 
        // match to a keyword we see in command tooltip, or
        // command tag, or command name.
        RelativeMatch = 3,

        // There is no match available and we don't display a hint
        // in this case.
        //
        None = 4
    }

    // Define an enumeration for relative match type
    //
    internal enum RelativeMatchType
    {
        // Nothing to match with
        //
        None = 0x0000,

        // Keyword match in tooltip
        //
        InTooltip = 0x0001,

        // Keyword match in tag
        //
        InTag = 0x0002,

        // Keyword match in command
        //
        InCommand = 0x0004,
    };
}
