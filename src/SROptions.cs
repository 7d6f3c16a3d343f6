/// <summary>
/// Event fired when an option's value is changed.
/// </summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
