namespace Zalvedor.Core.Geo.Formatting
{
    /// <summary>
    /// Maps the characters that position text may carry onto the ones the parser reads.
    /// </summary>
    public sealed class CharacterSubstitutionTable
    {
        public enum CharacterTableType
        {
            /// <summary>
            /// Takes the prime and double prime marks (PositionFormatInfo.CreateFancy) as ' and ".
            /// </summary>
            AcceptsAnything,
        }

        public CharacterSubstitutionTable(CharacterTableType tableType)
        {
        }

        public string Substitute(string text)
        {
            return text.Replace('\u2032', '\'').Replace('\u2033', '"');
        }
    }
}
