/*
 * Holds one key and its string value as a plain pair.
 */
namespace GaltaLia.ChoBase.Core
{
    class RecordEntity
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
