/*
 * Input validator that accepts only digits and builds the text into a phone number shaped like
 * (ddd) ddd-dddd. It inserts the brackets, space and dash itself and moves the caret past them.
 * Validate appends the new digit only at the end of the current text, chooses the separators from
 * the current length, and writes the caret index back through pos.
 */
using UnityEngine;

namespace TMPro
{

    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {

        // Custom Phone Number Field Validator 
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Logs on every call, including calls for rejected characters.
            Debug.Log("Trying to validate...");

            // Allow only decimal characters.
            if (ch < 48 || ch > 57)
                return (char)0;

            // Format into the phone number
            int length = text.Length;
            // Only the last pass, where i equals the old length, appends. Earlier passes only
            // overwrite pos, so pos ends at the value for that length. Example: "(55" plus '1'
            // reaches case 3, which gives "(551) " and pos 6.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == length)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length) text += ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length) text += ch;
                        pos = 3;
                        break;
                    case 3:
                        if (i == length) text += ch + ") ";
                        pos = 6;
                        break;
                    // Cases 4 and 5 handle a text that ends before the bracket or the space, and
                    // they add the missing separators before the digit.
                    case 4:
                        if (i == length) text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length) text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length) text += ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length) text += ch;
                        pos = 8;
                        break;
                    case 8:
                        if (i == length) text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length) text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length) text += ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length) text += ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length) text += ch;
                        pos = 13;
                        break;
                    // From length 14 on, no case appends. The digit is still returned, the text is
                    // left unchanged, and pos stays 14.
                    case 13:
                        if (i == length) text += ch;
                        pos = 14;
                        break;
                }
            }

            return ch;
        }

    }
}
