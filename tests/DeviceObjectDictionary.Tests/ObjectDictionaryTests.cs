/*
 * Tests that ObjectDictionary turns an XML object dictionary, read from a resource in the assembly
 * of Nlc.Nanolib, into entries whose data type, bit length, access, PDO mapping, sub-indices and
 * default values can be looked up, and that it rejects XML it cannot parse with an
 * ArgumentException. The test class is itself the IObjectDictionaryComm handed to the constructor,
 * and by the time of the lookups it holds an accessor that returns the very same entry objects as
 * the dictionary.
 */
using System;
using System.Linq;
using System.Text;
using DeviceObjectDictionary;
using lanbenia.pnds.model.enums;
using Xunit;

public class ObjectDictionaryTests : IObjectDictionaryComm
{
    private ObjectDictionaryAccessor accessor;

    public void SetObjectDictionaryAccessor(ObjectDictionaryAccessor accessor) => this.accessor = accessor;

    [Fact]
    public void LoadsXmlAndLooksEntriesUp()
    {
        byte[] xml;
        // The resource is looked up in the assembly that holds Nlc.Nanolib, so the simulated
        // device's XML ships with that assembly.
        using (var s = typeof(Nlc.Nanolib).Assembly.GetManifestResourceStream("Nlc.SimulatedDevice.xml"))
        {
            xml = new byte[s.Length];
            s.Read(xml, 0, xml.Length);
        }
        var od = new ObjectDictionary(xml, this);

        var controlword = od.GetObject(0x6040, 0);
        Assert.Equal((ObjectEntryDataType.U16, 16, ObjectAccess.ReadWrite, ObjectPdoMapping.Rx),
            (controlword.DataType, (int)controlword.BitLength, controlword.Access, controlword.PdoMapping));
        Assert.Same(controlword, accessor.GetObject(0x6040, 0));
        Assert.Equal(ObjectAccess.ReadOnly, od.GetObject(0x6041, 0).Access);
        Assert.Equal(ObjectEntryDataType.Bool, od.GetObjectDataType(0x3000, 0));
        // Entry 0x2400 has sub-indices 0 through 32, 33 in all, listed in ascending order.
        Assert.Equal(Enumerable.Range(0, 33).Select(i => (byte)i), od.Objects.Single(o => o.Index == 0x2400).SubEntries.Select(e => e.SubIndex));
        Assert.False(od.IsObjectExist(0x1018, 5));
        // An index that is not in the dictionary gives UNKNOWN instead of throwing.
        Assert.Equal(ObjectEntryDataType.UNKNOWN, od.GetObjectDataType(0x5555, 0));
        Assert.Equal("1", od.GetObject(0x6060, 0).DefaultValues["Profile position"]);
        // The codes are joined with ", " and each is written as 0x and eight hex digits.
        Assert.Equal("Product codes: 0x00001234, 0x00001235", od.GetSupportedProductCodesAsString());
        Assert.Equal("Software version: FW-00000001, FW-00000002", od.GetSupportedSoftwareVersionsAsString());

        // A string of 32 characters is 256 bits long.
        var longString = Encoding.UTF8.GetBytes("<ObjectDictionary><Object><ObjectEntry><Index>0x1008</Index><Name>Name</Name><IsPrivate>false</IsPrivate><DataType>VS</DataType><MaxSubIndex>0x00</MaxSubIndex><ObjectCode>VAR</ObjectCode><Saveable>no</Saveable>"
            + "<Sub><SubEntry><SubIndex>0x00</SubIndex><Name>Name</Name><DataType>VS</DataType><Access>read only</Access><BitLength>256</BitLength></SubEntry></Sub></ObjectEntry></Object></ObjectDictionary>");
        Assert.Equal(256u, new ObjectDictionary(longString, this).GetObject(0x1008, 0).BitLength);
    }

    [Fact]
    public void RejectsDictionaryTheLibraryCannotRead()
    {
        // The index "zz" is not a hex number, so parsing stops there.
        var xml = Encoding.UTF8.GetBytes("<ObjectDictionary><Object><ObjectEntry><Index>zz</Index></ObjectEntry></Object></ObjectDictionary>");
        // Assert.Throws wants the exact type, so the null comm object must not raise
        // ArgumentNullException before the parse error.
        Assert.StartsWith("Object dictionary parse error", Assert.Throws<ArgumentException>(() => new ObjectDictionary(xml, null)).Message);
    }
}
