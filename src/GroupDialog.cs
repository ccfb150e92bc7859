using System.Collections.Generic;

namespace Client.MirScenes.Dialogs
{
    public sealed class GroupDialog
    {
        /// <summary>
        /// The names of the user's group, as the server sends them.
        /// </summary>
        public static List<string> GroupList = new List<string>();
    }
}
