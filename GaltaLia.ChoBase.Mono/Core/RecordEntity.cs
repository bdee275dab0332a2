namespace GaltaLia.ChoBase.Core {
	/// <summary>
	/// レコード定義
	/// </summary>
  internal class RecordEntity {
    /// <summary>
    /// Plain holder for one key/value pair.
    /// </summary>
    public RecordEntity() { }

    public string Key { get; set; }
    public string Value { get; set; }
  }
}
