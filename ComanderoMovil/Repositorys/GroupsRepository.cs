/*
 * Loads all groups and all group types when constructed, each sorted by name, and returns those
 * same collections to every caller.
 */
using ComanderoMovil.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ComanderoMovil.Repositorys
{
    public class GroupsRepository
    {
        public ObservableCollection<GroupModel> Groups { get; set; }
        public ObservableCollection<GroupTypeModel> GroupType { get; set; }

        public IList<GroupModel> dbaseGroups { get; set; }
        public IList<GroupTypeModel> dbaseGroupType { get; set; }
        public GroupsRepository()
        {
            // The two loads block one after the other, groups first, so construction waits for
            // both round trips.
            Task.Run(async () => dbaseGroups = await App.DataManager.GetAllGroupsAsync()).Wait();
            Groups = new ObservableCollection<GroupModel>(dbaseGroups.OrderBy(x => x.Name));
            Task.Run(async () => dbaseGroupType = await App.DataManager.GetAllGroupTypesAsync()).Wait();
            GroupType = new ObservableCollection<GroupTypeModel>(dbaseGroupType.OrderBy(x => x.Name));

        }

        public ObservableCollection<GroupModel> GetAllGroups()
        {
            // Nothing is reloaded here; the collection built in the constructor is returned as is.
            return Groups;
        }

        public ObservableCollection<GroupTypeModel> GetAllGroupType()
        {
            return GroupType;
        }
    }
}
