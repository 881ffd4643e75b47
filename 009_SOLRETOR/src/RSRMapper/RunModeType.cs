namespace RSRMapper
{
    /// <summary>
    /// How RSRMapper runs, from "-runmode gui|console"; Defaut (no flag) runs the editor as Gui does.
    /// </summary>
    internal enum RunModeType
    {
        Defaut,
        Gui,
        Console
    }
}
