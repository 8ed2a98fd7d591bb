using lanbenia.pnds.model.data.comm;

namespace TelleVel.Exceptions
{
}
