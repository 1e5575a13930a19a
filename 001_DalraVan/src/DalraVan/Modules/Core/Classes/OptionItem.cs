namespace DalraVan.Modules.Core.Classes
{
    /// <summary>
    /// Pairs display text with an integer value.
    /// </summary>
    public class OptionItem
    {
        public string Label { get; set; }
        public int Value { get; set; }
    }
}
