/*
 * Loads all dish modifiers once, returns them whole or filtered by dish, and arranges one dish's
 * modifiers into level groups for display. GroupDishModifiers takes the dish's levels from a new
 * LevelsRepository, makes an empty group for each level number they share, then fills each group
 * and copies that level's limits onto its modifiers.
 */
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ComanderoMovil.Repositorys
{
    public class DishModifiersRepository
    {
        public ObservableCollection<DishModifierModel> Dishes { get; set; }
        public IList<DishModifierModel> dbaseModifiers { get; set; }
        public DishModifiersRepository()
        {
            // Blocks the constructor until the data manager answers, so Dishes is filled before
            // any getter runs.
            Task.Run(async () => dbaseModifiers = await App.DataManager.GetAllDishModifiersAsync()).Wait();
            Dishes = new ObservableCollection<DishModifierModel>(dbaseModifiers);
        }

        public ObservableCollection<DishModifierModel> GetAll()
        {
            // Returns the shared collection itself, so a change made by one caller is seen by
            // every other.
            return Dishes;
        }

        public ObservableCollection<DishModifierModel> GetAllById(int dishId)
        {
            return new ObservableCollection<DishModifierModel>(Dishes.Where(x => x.DishId == dishId).ToList());
        }

        public ObservableCollection<GroupingHelper<string, DishModifierModel>> GroupDishModifiers(ObservableCollection<DishModifierModel> list, DishModel dish)
        {
            // A new LevelsRepository reloads every level on each call; only this dish's levels are
            // then kept.
            LevelsRepository levels = new LevelsRepository();
            var levelsbydish = levels.GetAll().Where(x => x.DishId == dish.Id).ToList();
            IEnumerable<GroupingHelper<string, DishModifierModel>> groupedList = new GroupingHelper<string, DishModifierModel>[] { };

            // A null list leaves the result empty. The join drops modifiers whose level number
            // matches none of the dish's levels, and each group starts holding only its key, such
            // as "Nivel: 2".
            if (list != null)
                groupedList =
                    (from m in list
                     join l in levelsbydish on m.LevelNumber equals l.Number
                     orderby m.LevelNumber
                     group m by new { m.LevelNumber} into theGroup
                     select new GroupingHelper<string, DishModifierModel>("Nivel: " + theGroup.Key.LevelNumber.ToString()));

            ObservableCollection<GroupingHelper<string, DishModifierModel>> groups = new ObservableCollection<GroupingHelper<string, DishModifierModel>>(groupedList);
            //agregamos a los modificadores el minimo y máximo 
            foreach (var item in groups)
            {
                foreach (var level in levelsbydish)
                {
                    // Groups are matched to levels by rebuilding the key text, so this format must
                    // equal the one built in the query above.
                    if (item.Key == "Nivel: " + level.Number.ToString())
                    {
                        // Example: Minimum 1 and Maximum 3 give "Nivel: 2  (Requerido) Cantidad
                        // minima: 1 Cantidad máxima: 3"; Minimum 0 leaves out the required marker.
                        if (level.Minimum > 0)
                            item.Key = item.Key + "  (Requerido) Cantidad minima: " + level.Minimum.ToString() + " Cantidad máxima: " + level.Maximum.ToString();
                        else
                            item.Key = item.Key + " Cantidad minima: " + level.Minimum.ToString() + " Cantidad máxima: " + level.Maximum.ToString();

                        foreach (var dMod in list.Where(x => x.LevelNumber == level.Number))
                        {
                            dMod.max = level.Maximum;
                            dMod.min = level.Minimum;
                            // Changes the items of the passed list in place, so each modifier
                            // starts at the level's minimum, e.g. 1.
                            dMod.Quantity = dMod.min;
                            item.Add(dMod);
                        }
                    }
                }
            }
            return new ObservableCollection<GroupingHelper<string, DishModifierModel>>(groups);
        }
    }
}
