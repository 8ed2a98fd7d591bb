/*
 * Message payload carrying a list of ZenneTraError items and a Clear flag, which default to an
 * empty list and false.
 */
namespace TelleVel.ViewModels.Messages
{
    using TelleVel.Models.Other;
    using System.Collections.Generic;

    public class ErrorMessage
    {
        public bool Clear { get; set; } = false;

        public List<ZenneTraError> Errors { get; set; } = new List<ZenneTraError>();
    }
}
