/// <summary>
/// Interface languages. The name is the locale key sent to the server and stored with the strings; None means
/// that no language has been chosen yet.
/// </summary>
public enum LanguageCode
{
    None,
    en_US,
    zh_CN,
    th_TH,
    id_ID,
    ar_SA
}
