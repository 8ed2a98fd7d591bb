using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TelleVel.Data
{
    public class NanolibTranslationService : DorlaDor.TranslationOfNanolibErrors, INanolibTranslationService
    {
        Regex regexIndexSubindex;

        public NanolibTranslationService() : base()
        {
            regexIndexSubindex = new Regex(@"0x([0-9a-fA-F]{4}):0x([0-9a-fA-F]{1,2})");

            CustomTranslation();
        }

        public string ImproveNanolibErrorMessage(string exceptionMessage, string errorLocation = "")
        {
            string message = exceptionMessage;

            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                Match m = regexIndexSubindex.Match(exceptionMessage);

                if (m.Success)
                {
                    message = m.Value ?? "";
                }
                // add error location if available
                if (!string.IsNullOrEmpty(errorLocation))
                {
                    message += @" (" + errorLocation + @")";
                }
            }
            return message;
        }


        /// <summary>
        /// Another try to get some more messages
        /// </summary>
        public new string TranslateErrorCode(uint exceptionErrorCode)
        {
            string message = base.TranslateErrorCode(exceptionErrorCode);

            if (message == "An unknown error occurred.")
            {
                message = Properties.Resources.errorNanolib_unknown;
            }
           return message;
        }

        private void CustomTranslation()
        {
            Dictionary<uint, string> customDictionary = new Dictionary<uint, string>
            {
                { 0x05030000, Properties.Resources.errorNanolib_0x05030000 },   // toggle bit not alternated
                { 0x05040000, Properties.Resources.errorNanolib_0x05040000 },   // SDO protocol timed out
                { 0x05040001, Properties.Resources.errorNanolib_0x05040001 },   // client / server command specifier not valid or unknown
                { 0x05040002, Properties.Resources.errorNanolib_0x05040002 },   // invalid block size (block mode only)
                { 0x05040003, Properties.Resources.errorNanolib_0x05040003 },   // invalid sequence number (block mode only)
                { 0x05040004, Properties.Resources.errorNanolib_0x05040004 },   // CRC error (block mode only)
                { 0x05040005, Properties.Resources.errorNanolib_0x05040005 },   // out of memory

                { 0x06010000, Properties.Resources.errorNanolib_0x06010000 },   // unsupported access to an object
                { 0x06010001, Properties.Resources.errorNanolib_0x06010001 },   // attempt to read a write only object
                { 0x06010002, Properties.Resources.errorNanolib_0x06010002 },   // attempt to write a read only object

                { 0x06020000, Properties.Resources.errorNanolib_0x06020000 },   // object does not exist in the object dictionary

                { 0x06040041, Properties.Resources.errorNanolib_0x06040041 },   // object cannot be mapped to the PDO
                { 0x06040042, Properties.Resources.errorNanolib_0x06040042 },   // number and length of the objects to be mapped would exceed PDO length
                { 0x06040043, Properties.Resources.errorNanolib_0x06040043 },   // general parameter incompatibility reason
                { 0x06040047, Properties.Resources.errorNanolib_0x06040047 },   // general internal incompatibility in device

                { 0x06060000, Properties.Resources.errorNanolib_0x06060000 },   // access failed due to an hardware error

                { 0x06070010, Properties.Resources.errorNanolib_0x06070010 },   // data type does not match, length of service parameter does not match
                { 0x06070012, Properties.Resources.errorNanolib_0x06070012 },   // data type does not match, length of service parameter too high
                { 0x06070013, Properties.Resources.errorNanolib_0x06070013 },   // data type does not match, length of service parameter too low

                { 0x06090011, Properties.Resources.errorNanolib_0x06090011 },   // subindex does not exist
                { 0x06090030, Properties.Resources.errorNanolib_0x06090030 },   // value range of parameter exceeded (only for write access)
                { 0x06090031, Properties.Resources.errorNanolib_0x06090031 },   // value of parameter written too high
                { 0x06090032, Properties.Resources.errorNanolib_0x06090032 },   // value of parameter written too low
                { 0x06090036, Properties.Resources.errorNanolib_0x06090036 },   // maximum value is less than minimum value

                { 0x060A0023, Properties.Resources.errorNanolib_0x060A0023 },   // resource not available: SDO connection

                { 0x08000000, Properties.Resources.errorNanolib_0x08000000 },   // general error
                { 0x08000020, Properties.Resources.errorNanolib_0x08000020 },   // data cannot be transferred or stored to the application
                { 0x08000021, Properties.Resources.errorNanolib_0x08000021 },   // data cannot be transferred or stored to the application because of local control
                { 0x08000022, Properties.Resources.errorNanolib_0x08000022 },   // data cannot be transferred or stored to the application because of the present device state
                { 0x08000023, Properties.Resources.errorNanolib_0x08000023 },   // Object dictionary dynamic generation fails or no Object dictionary is present
                { 0x08000024, Properties.Resources.errorNanolib_0x08000024 },    // no data available

            };

            base.PrepareTranslation(customDictionary);
        }
    }
}
