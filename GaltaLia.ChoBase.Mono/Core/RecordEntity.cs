/*
 * Holds one key and one value as plain settable string properties.
 */
namespace GaltaLia.ChoBase.Core {
	/// <summary>
	/// レコード定義
	/// </summary>
  internal class RecordEntity {
    public string Key { get; set; }
    public string Value { get; set; }
  }
}
