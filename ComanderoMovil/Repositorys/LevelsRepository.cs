/*
 * Loads all levels once at construction, blocking until the data manager answers, and keeps them
 * in the order received; DishModifiersRepository builds a new one for each grouping call.
 */
using ComanderoMovil.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ComanderoMovil.Repositorys
{
    public class LevelsRepository
    {
        public ObservableCollection<LevelModel> Levels { get; set; }
        public IList<LevelModel> dbaseLevels { get; set; }
        public LevelsRepository()
        {
            Task.Run(async () => dbaseLevels = await App.DataManager.GetAllLevelsAsync()).Wait();
            Levels = new ObservableCollection<LevelModel>(dbaseLevels);
        }

        public ObservableCollection<LevelModel> GetAll()
        {
            return Levels;
        }
    }
}
