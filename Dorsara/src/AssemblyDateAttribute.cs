using System;
using System.Globalization;

internal class AssemblyDateAttribute : Attribute
{
  #region Constructor - Public

  /// <summary>
  /// Takes a String, then Parses into a DateTime Structure
  /// </summary>
  public AssemblyDateAttribute(String dateString)
  {
    this.date = DateTime.ParseExact(dateString, "yyyy/MM/dd", 
      CultureInfo.InvariantCulture);

  }
  #endregion

  #region Public Properties

  public DateTime Date
  {
    get
    {
      return this.date;
    }
  }
  #endregion

  #region Private Fields
  private DateTime date;
  #endregion
}
