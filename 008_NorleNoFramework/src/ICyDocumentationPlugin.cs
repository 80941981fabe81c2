namespace NorleNo.Framework {
    // Help topics are currently not on an identical interface against which 
    // help topics are tagged.  (support concept directed glossaries) 
    // This is handled by external tools, and simply gives the plugin a
    // chance to return a list of help topics from its help file that are not
    // on the menus.
    public interface ICyDocumentationPlugin {
        /// <summary>
        /// Topics found in the help file that are not reachable from the menus.
        /// </summary>
        CyHelpTopics Topics { get; }
        string HelpFilePath { get; }
    }
}
