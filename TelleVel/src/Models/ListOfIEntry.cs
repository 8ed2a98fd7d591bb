/*
 * A list of mixed IEntry objects that controls its own XML form, so entries of different concrete
 * types can be saved and loaded. WriteXml wraps each item in an IEntry element and tags it with
 * the item's assembly-qualified type name. ReadXml reads the IEntry elements inside a Parameters
 * element and rebuilds each one from that type name. Typed getters then pick out entries by exact
 * runtime type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TelleVel.Models
{
    public class ListOfIEntry : List<IEntry>, IXmlSerializable
    {
        public ListOfIEntry() { }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // This is read before ReadStartElement because an empty Parameters element has no end
            // tag to read, so the method has to return early.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement("Parameters");
            if (isEmpty) return;
            // The loop stops at the first sibling that is not an IEntry element, and the closing
            // ReadEndElement then expects the Parameters end tag.
            while (reader.IsStartElement("IEntry"))
            {
                var t = Type.GetType(reader.GetAttribute("AssemblyQualifiedName"));
                // A type name that does not resolve gives null, which passes this check. The
                // XmlSerializer constructor below then throws ArgumentNullException.
                if (t != null && !typeof(IEntry).IsAssignableFrom(t))
                    throw new InvalidOperationException("Type '" + t.FullName + "' is not an IEntry type.");
                // A new serializer is built for each entry, because each entry can be a different
                // type.
                var serializer = new XmlSerializer(t);

                reader.ReadStartElement("IEntry");
                Add((IEntry)serializer.Deserialize(reader));
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // No wrapper element is written here. The enclosing serializer writes the element for
            // the owning property, and ReadXml expects that element to be named Parameters.
            foreach (var item in this)
            {
                writer.WriteStartElement("IEntry");
                writer.WriteAttributeString("AssemblyQualifiedName", item.GetType().AssemblyQualifiedName);
                var serializer = new XmlSerializer(item.GetType());
                serializer.Serialize(writer, item);
                writer.WriteEndElement();
            }
        }

        internal List<Parameter> ToParameterList()
        {
            var l = new List<Parameter>();
            foreach (var item in this)
            {
                // The type check is exact, so instances of subclasses of Parameter are skipped.
                if (item.GetType() == typeof(Parameter)) l.Add(item as Parameter);
            }
            return l;
        }

        internal MovingSettings GetMovingSettings()
        {
            foreach (var item in this)
            {
                if (item.GetType() == typeof(MovingSettings)) return item as MovingSettings;
            }
            // If no MovingSettings entry exists, this returns a default instance that is not added
            // to the list. If several exist, the first one wins.
            return new MovingSettings();
        }

        internal List<MoveParametersPosition> GetPositionParameters()
        {
            List<MoveParametersPosition> list = new List<MoveParametersPosition>();
            foreach (IEntry item in this)
            {
                if (item.GetType() == typeof(MoveParametersPosition)) list.Add(item as MoveParametersPosition);
            }
            return list;
        }

        internal List<MoveParametersVelocity> GetVelocityParameters()
        {
            List<MoveParametersVelocity> list = new List<MoveParametersVelocity>();
            foreach (IEntry item in this)
            {
                if (item.GetType() == typeof(MoveParametersVelocity)) list.Add(item as MoveParametersVelocity);
            }
            return list;
        }

        internal List<MoveParametersTorque> GetTorqueParameters()
        {
            List<MoveParametersTorque> list = new List<MoveParametersTorque>();
            foreach (IEntry item in this)
            {
                if (item.GetType() == typeof(MoveParametersTorque)) list.Add(item as MoveParametersTorque);
            }
            return list;
        }
    }
}
