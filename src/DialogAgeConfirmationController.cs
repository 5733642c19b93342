/*
 * Age confirmation dialog: the birthday is typed as eight digits in yyyyMMdd form, checked, turned
 * into an age against server time and tested against the allowed range. Tapping Yes first asks for
 * confirmation through a YES/NO dialog, and only its Yes runs OnTap_YES_Play. On success the
 * birthday is saved through PlayerPrefsHelper, the Yes callback runs and the dialog closes. No and
 * escape run the No callback and close. The static helpers need no instance.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DialogAgeConfirmationController : ADialog
{
    public InputField BirthdayInput;

    private const string DefaultString = "yyyyMMdd";

    private Action OnTapYES;

    private Action OnTapNO;

    private const int MinAge = 0;

    private const int MaxAge = 120;

    protected override void Awake()
    {
        // Limits input to eight characters, the length of the format string.
        BirthdayInput.characterLimit = DefaultString.Length;
        base.Awake();
    }

    public static bool GetDatetimeForBirthdayInput(string birthdayInput, out DateTime result)
    {
        result = DateTime.MinValue;

        // Exact parsing with a null provider uses the current culture and rejects impossible dates
        // such as month 13.
        var ret = DateTime.TryParseExact(
            birthdayInput,
            DefaultString,
            null,
            System.Globalization.DateTimeStyles.None,
            out result);
        return ret;
    }

    public static bool ConfirmBirthdayInput(string birthdayInput)
    {
        // Length and digit checks run before parsing, so input with signs, spaces or separators
        // fails without reaching TryParseExact.
        var lengthOK = birthdayInput.Length == DefaultString.Length;
        var charOK = birthdayInput.All(c => c >= '0' && c <= '9');
        var datetimeOK = false;

        if (lengthOK && charOK)
        {
            DateTime birthday = DateTime.MinValue;
            datetimeOK = GetDatetimeForBirthdayInput(birthdayInput, out birthday);
        }

        return datetimeOK;
    }

    public static bool GetAgeFromBirthdayInput(string birthdayInput, out int age)
    {
        age = 0;

        bool ret = ConfirmBirthdayInput(birthdayInput);

        if (ret)
        {
            DateTime birthday = DateTime.MinValue;
            ret = GetDatetimeForBirthdayInput(birthdayInput, out birthday);

            if (ret)
            {
                var today = ApiManager.GetCurrentServerTime();
                // Year difference minus one if this year's birthday is still ahead: born in June
                // 24 years before a March today gives 24, the birthday falls after today moved
                // back 24 years, so 23.
                var age2 = today.Year - birthday.Year;
                if (birthday > today.AddYears(-age2))
                {
                    age2--;
                }

                age = age2;
                return true;
            }
        }
        return false;
    }

    public void Open(Action onTapYES, Action onTapNO)
    {
        this.OnTapYES = onTapYES;
        this.OnTapNO = onTapNO;

        base.Open();
    }

    public void OnTap_Yes()
    {
        DialogManager.OpenDialog_YESNO(
            Localization.Get("Dialog_Birthday_Confirm_Title"),
            Localization.Get("Dialog_Birthday_Check"),
            () =>
            {
                OnTap_YES_Play();
            },
            null);
    }

    public void OnTap_YES_Play()
    {
        string birthday = BirthdayInput.text;

        var ret = ConfirmBirthdayInput(birthday);
        if (ret == false)
        {
            // error
            DialogManager.OpenDialog_OK(Localization.Get("Dialog_Birthday_Invalid"), null);
            return;
        }

        int age = 0;
        ret = GetAgeFromBirthdayInput(birthday, out age);
        if (ret == false)
        {
            // error
            DialogManager.OpenDialog_OK(Localization.Get("Dialog_Birthday_Invalid"), null);
            return;
        }

        // A future birthday gives a negative age and one within the last year gives 0, both
        // rejected; 120 and above is rejected as too old.
        if (age <= 0)
        {
            DialogManager.OpenDialog_OK(Localization.Get("Dialog_Birthday_TooYoung"), null);
            return;
        }

        if (age >= MaxAge)
        {
            DialogManager.OpenDialog_OK(Localization.Get("Dialog_Birthday_TooOld"), null);
            return;
        }

        if (ret == true)
        {
            PlayerPrefsHelper.SetBirthday(birthday);

            // The callback runs before Close starts the closing transition.
            if (OnTapYES != null) OnTapYES();

            this.Close();
        }
    }

    /// <summary>
    /// Escape is routed here too, so it counts as refusal rather than a plain close.
    /// </summary>
    public void OnTap_NO()
    {
        if (OnTapNO != null) OnTapNO();

        this.Close();
    }

    public override void OnEscape()
    {
        OnTap_NO();
    }
}
