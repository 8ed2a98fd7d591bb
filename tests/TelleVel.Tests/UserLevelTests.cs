/*
 * Tests that the role held by UserLevelService decides what a data entry shows and allows. The
 * first test binds a VisibilityContext to the service. It checks that changing the role raises
 * PropertyChanged for CurrentUserRole and turns the entry's visibility off and back on. The second
 * test checks that editing needs a high enough role and a system that is not Busy, whether the
 * caller passes the service or a plain role value.
 */
using System.Collections.Generic;
using TelleVel.Data;
using TelleVel.Enums;
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Visibility;
using Xunit;

namespace TelleVel.Tests
{
    public class UserLevelTests
    {
        [Fact]
        public void SwitchingTheUserRoleChangesWhatIsVisible()
        {
            var userLevel = new UserLevelService();
            var engineersEntry = new DataEntry<ushort> { Accessibility = UserRoles.Engineer };
            var visibility = new VisibilityContext(engineersEntry, userLevel);
            visibility.SetVisibilityStrategy(new SimpleVisibilityStrategy());
            var changed = new List<string>();
            userLevel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // A new service is expected to start as Expert, so the Engineer-only entry is visible
            // before any role is set.
            Assert.True(userLevel.IsExpert);
            Assert.True(visibility.CheckVisibility());

            userLevel.SetUserRole(UserRoles.Mechanic);

            Assert.Contains(nameof(IUserLevelService.CurrentUserRole), changed);
            Assert.True(userLevel.IsMechanic);
            // The same context now returns false without being rebuilt, so each check reads the
            // service's current role.
            Assert.False(visibility.CheckVisibility());
            Assert.False(userLevel.IsVisible(UserRoles.Engineer));
            Assert.True(userLevel.IsVisible(UserRoles.Mechanic));

            userLevel.SetUserRole(UserRoles.Engineer);
            Assert.True(visibility.CheckVisibility());
        }

        [Fact]
        public void EditingNeedsTheRoleAndASystemThatIsNotBusy()
        {
            var userLevel = new UserLevelService();
            var strategy = new SimpleEditabilityStrategy();
            var engineersEntry = new DataEntry<ushort> { Editability = UserRoles.Engineer };

            Assert.True(strategy.CheckEditability(engineersEntry, userLevel, SystemState.Idle, ApplicationMode.ConfigurationMode));
            Assert.False(strategy.CheckEditability(engineersEntry, userLevel, SystemState.Busy, ApplicationMode.ConfigurationMode));
            // The overload that takes a role value directly gives the same answer as the service
            // when it holds Expert.
            Assert.True(strategy.CheckEditability(engineersEntry, UserRoles.Expert, SystemState.Idle, ApplicationMode.ConfigurationMode));

            userLevel.SetUserRole(UserRoles.Mechanic);
            Assert.False(strategy.CheckEditability(engineersEntry, userLevel, SystemState.Idle, ApplicationMode.ConfigurationMode));
            // The build button is expected to be hidden for Mechanic as well.
            Assert.False(new StandardNanoJEditabilityStrategy().IsBuildButtonVisible(userLevel));
        }
    }
}
