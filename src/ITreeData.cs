namespace CommonUnit
{
    /// <summary>
    /// An item of a flat list that TreeDataBuilder turns into tree widget nodes.
    /// </summary>
    public interface ITreeData
    {
        string id { get; }
        string text { get; }
        string parentid { get; }
        bool Checked { get; set; }
        bool HasChild { get; set; }
        object GenerateAppendTreeData();
    }
}
