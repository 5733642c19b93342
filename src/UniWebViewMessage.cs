using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable

public struct UniWebViewMessage
{
  public UniWebViewMessage(string rawMessage)
  {
    // A struct constructor must assign every auto-property backing field before calling setters.
    // Assigning default does that in one step.
    this = default(UniWebViewMessage);
    this.rawMessage = rawMessage;
    string[] strArray1 = rawMessage.Split(new string[1]
    {
      "://"
    }, StringSplitOptions.None);
    if (strArray1.Length >= 2)
    {
      this.scheme = strArray1[0];
      string empty = string.Empty;
      // Parts after the first "://" are joined back together without that separator.
      for (int index = 1; index < strArray1.Length; ++index)
        empty += strArray1[index];
      string[] strArray2 = empty.Split('?');
      this.path = strArray2[0].TrimEnd('/');
      this.args = new Dictionary<string, string>();
      if (strArray2.Length <= 1)
        return;
      foreach (string str in strArray2[1].Split('&'))
      {
        // Pairs without "=" are skipped. For "a=b=c" only "b" is kept, and a repeated key keeps
        // its last value.
        string[] strArray3 = str.Split('=');
        if (strArray3.Length > 1)
          this.args[strArray3[0]] = WWW.UnEscapeURL(strArray3[1]);
      }
    }
    else
      Debug.LogError((object) ("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage));
  }

  public string rawMessage { get; private set; }

  public string scheme { get; private set; }

  public string path { get; private set; }

  public Dictionary<string, string> args { get; private set; }
}
