/*
 * Tests the enum description helpers through both extension and static calls. A Description
 * attribute overrides the member name, unknown text throws ArgumentException, and the full listing
 * is sorted by numeric value.
 */
using System;
using System.ComponentModel;
using System.Linq;
using lanbenia.techbase.general;
using Xunit;

public class EnumHelperTests
{
    private enum Role
    {
        [Description("Expert user")] Expert = 2,
        Mechanic = 1
    }

    [Fact]
    public void DescriptionsMapBackToTheirValues()
    {
        Assert.Equal("Expert user", Role.Expert.GetDescription());
        Assert.Equal("Mechanic", EnumHelper.GetDescription(Role.Mechanic));
        Assert.Equal(Role.Expert, EnumHelper.GetValueFromDescription<Role>("Expert user"));
        Assert.Equal(Role.Mechanic, "Mechanic".GetValueFromDescription<Role>());
        Assert.Throws<ArgumentException>(() => "Engineer".GetValueFromDescription<Role>());
    }

    [Fact]
    public void AllValuesComeOrderedByValueWithBoxedKeys()
    {
        var all = EnumHelper.AllValuesAndDescriptions(typeof(Role)).ToList();
        // Mechanic (1) comes before Expert (2) although it is declared later; the keys are boxed
        // enum values, hence the object array.
        Assert.Equal(new object[] { Role.Mechanic, Role.Expert }, all.Select(p => p.Key));
        Assert.Equal("Expert user", all[1].Value);
    }
}
