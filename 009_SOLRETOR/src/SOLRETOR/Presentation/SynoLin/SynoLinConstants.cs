namespace SOLRETOR.Presentation.SynoLin
{
    public static class SynoLinConstants
    {
        /// <summary>
        /// Indexes into the project window's mappingTreeItemIconsList.
        /// </summary>
        public enum TreeNodeImage
        {
            /// <summary>"root.png", the first image of the list.</summary>
            RootImageIndex = 0
        }
    }
}
