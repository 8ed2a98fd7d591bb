/*
 * Maps the device library's error codes to texts. The constructor seeds five SDO abort codes,
 * subclasses add or replace texts through PrepareTranslation, and unknown codes get a generic
 * text.
 */
using System.Collections.Generic;

namespace DorlaDor
{
    /// <summary>
    /// Turns the extended error codes of the device library (SDO abort codes) into texts; subclasses add or replace texts.
    /// </summary>
    public class TranslationOfNanolibErrors
    {
        private readonly Dictionary<uint, string> translations = new Dictionary<uint, string>();

        public TranslationOfNanolibErrors()
        {
            PrepareTranslation(new Dictionary<uint, string>
            {
                { 0x06010001, "Attempt to read a write only object." },
                { 0x06010002, "Attempt to write a read only object." },
                { 0x06020000, "Object does not exist in the object dictionary." },
                { 0x06070010, "Data type does not match, length of service parameter does not match." },
                { 0x06090011, "Subindex does not exist." },
            });
        }

        protected void PrepareTranslation(Dictionary<uint, string> dictionary)
        {
            // Assigning by key lets a later text replace one with the same code instead of
            // throwing on the duplicate.
            foreach (var entry in dictionary)
                translations[entry.Key] = entry.Value;
        }

        public string TranslateErrorCode(uint errorCode)
        {
            // 0x06020000 gives the missing-object text, and a code with no entry gives the
            // unknown-error text.
            return translations.TryGetValue(errorCode, out var text) ? text : "An unknown error occurred.";
        }
    }
}
