/*
 * Saves two roles and two users under one pharmacy Guid, then finds them by user name, search
 * text, active status, role, id and cached id. The constructor deletes SachetOrder and
 * Subscription rows before User and UserRole rows.
 */
using System;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Users and roles.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class UserTests
    {
        public UserTests(ModelsDatabase db)
        {
            db.Clear(typeof(SachetOrder), typeof(Subscription), typeof(User), typeof(UserRole));
        }

        [Fact]
        public void NewUsersAreSavedAndFoundByLoginNameRoleAndCache()
        {
            Guid pharmacy = Guid.NewGuid();
            var admin = new UserRole { RoleName = "Administrator", PharmacyGuid = pharmacy };
            var packer = new UserRole { RoleName = "Packer", PharmacyGuid = pharmacy };
            admin.SmartSave();
            packer.SmartSave();
            var anna = new User { FirstName = "Anna", LastName = "Smith", UserName = "anna", UserPassword = "pw1", PharmacyGuid = pharmacy, Role = admin, Status = true };
            var dan = new User { FirstName = "Dan", LastName = "Brown", UserName = "dan", UserPassword = "pw2", PharmacyGuid = pharmacy, Role = packer, Status = false };
            int annaId = anna.SmartSave();
            int danId = dan.SmartSave();

            Assert.NotEqual(annaId, danId);
            Assert.Equal(danId, User.FindByUserName("dan", pharmacy).ID);
            // The same user name under a different pharmacy Guid finds nobody.
            Assert.Null(User.FindByUserName("dan", Guid.NewGuid()));
            // Both "anna" and "dan" contain "an"; the results are sorted because their order is
            // not checked.
            Assert.Equal(new[] { "anna", "dan" }, User.FindUsers("an", pharmacy).Select(u => u.UserName).OrderBy(n => n));
            // Only anna has Status true.
            Assert.Equal(annaId, Assert.Single(User.ActivrUsers()).ID);
            Assert.Equal(2, User.Users().Length);
            Assert.Equal(danId, Assert.Single(User.FindByRoleID(packer.ID)).ID);
            // FullName puts the surname first, as in "Smith, Anna".
            Assert.Equal("Smith, Anna", User.FindByIdCaching(annaId).FullName);
            Assert.True(User.FindByUserID(annaId).Role.PossibleAdmin);

            Assert.Equal("Packer", UserRole.FindByRoleName("Packer").ToString());
            // The lowercase prefix "pack" is expected to find "Packer".
            Assert.Equal(packer.ID, Assert.Single(UserRole.FindRoleNameStartWith("pack")).ID);
            Assert.Equal(2, UserRole.Roles().Length);
            Assert.Null(UserRole.FindByRoleID(packer.ID + 100));
        }
    }
}
