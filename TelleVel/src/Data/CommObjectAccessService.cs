/*
 * Declares a serializable callback receiving a system device, the OdErrors flags raised and the
 * failed CommObjectEntryBase.
 */
using System;
using TelleVel.Enums;
using System.Xml.Serialization;
using TelleVel.Data.CommUtils;
using TelleVel.Data;

namespace TelleVel.Data
{
	[Serializable()]
	public delegate void CommObjectOdErrorsHandler(
		ISystemDevice systemDevice,
		OdErrors odErrors,
		CommObjectEntryBase failedObject);
}
