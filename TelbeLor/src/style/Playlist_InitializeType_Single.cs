namespace TelbeLor.style
{
    /// <summary>
    /// Describes one fixed playlist row under a category. PlaylistName is the manager lookup key;
    /// Index is the row's vIndex.
    /// </summary>
    public class PlaylistDefine
    {
        public string PlaylistName;
        public string IcoPath;
        public string Display;
        public string[] Ext;
        public int Index;
        public bool AllowEdit;//是否可编辑
        public bool AllowAddFile;//是否可添加文件
        public bool AllowDeleteFile;//是否可删除文件
        public bool AllowDelete;//是否可删除当前列表
        public bool IsAudio;//是否是声音列表
        public bool IsDefault;//是否是默认播放列表
    }

    /// <summary>
    /// A category root row. SetYouTubeSelectedItem also uses Name as a manager lookup key.
    /// </summary>
    public class CategoryDefine
    {
        public string Name;
        public string Display;
        public bool AllowCollapse;
        public bool AllowSelected;
        public bool IsYoutuBe;
        public int Index;
        public System.Collections.Generic.List<PlaylistDefine> Playlist;
    }
}
