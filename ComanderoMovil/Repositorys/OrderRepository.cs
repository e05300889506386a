/*
 * Loads orders through App.DataManager into an observable collection, fetches the dishes and
 * modifiers saved for an order, saves a new order, and copies menu dish and modifier models into
 * order line models. The constructor loads every order once and the getter hands back that same
 * collection. Each lookup waits on its data call, stores the result in a shared dbase property,
 * then returns a list copy of it.
 */
using ComanderoMovil.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ComanderoMovil.Repositorys
{
    public class OrderRepository
    {
        public ObservableCollection<NewOrderModel> Orders { get; set; }
        public List<OrderDishesModel> DishesForOrder { get; set; }

        public IList<NewOrderModel> dbaseOrders { get; set; }
        public IList<OrderDishesModel> dbaseDishes { get; set; }
        public IList<OrderDishModifiersModel> dbaseModifiers { get; set; }

        public OrderRepository()
        {
            // The constructor cannot await, so the load runs on a worker task and Wait holds the
            // constructor until dbaseOrders is filled for the next line.
            Task.Run(async () => { dbaseOrders = await App.DataManager.GetAllOrdersAsync(); }).Wait();
            Orders = new ObservableCollection<NewOrderModel>(dbaseOrders);
        }

        public ObservableCollection<NewOrderModel> GetAllNewOrders()
        {
            // Returns the collection built in the constructor; SaveOrder does not add to it.
            return Orders;
        }

        public List<OrderDishesModel> GetOrderDishes(NewOrderModel order)
        {
            Task.Run(async () => { dbaseDishes = await App.DataManager.GetDishesFromOrder(order); }).Wait();
            return dbaseDishes.ToList();
        }

        public List<OrderDishModifiersModel> GetDishesModifiers(OrderDishesModel dish)
        {
            // This and GetOrderModifiers both write dbaseModifiers, so the property holds
            // whichever result came last.
            Task.Run(async () => { dbaseModifiers = await App.DataManager.GetSavedDishModifiers(dish); }).Wait();
            return dbaseModifiers.ToList();
        }

        public List<OrderDishModifiersModel> GetOrderModifiers(NewOrderModel order)
        {
            Task.Run(async () => { dbaseModifiers = await App.DataManager.GetOrderModifiers(order); }).Wait();
            return dbaseModifiers.ToList();
        }

        /// <summary>
        /// Each dish and modifier gets the order's Id before it is saved, and the order itself is
        /// saved last, so newOrder.Id must be set before the call.
        /// </summary>
        public async Task SaveOrder(NewOrderModel newOrder)
        {
            foreach (OrderDishesModel dish in newOrder.Dishes)
            {
                dish.OrderId = newOrder.Id;
                await App.DataManager.SaveOrderDish(dish);
            }

            foreach (OrderDishModifiersModel modifier in newOrder.Modifiers)
            {
                modifier.OrderId = newOrder.Id;
                await App.DataManager.SaveOrderDishModifier(modifier);
            }

            await App.DataManager.SaveOrder(newOrder);
        }

        /// <summary>
        /// Builds a new order line with the dish's Id and listed fields; any field not listed keeps
        /// its default.
        /// </summary>
        public OrderDishesModel DishModelToResult(DishModel dish)
        {
            var result = new OrderDishesModel
            {
                Id = dish.Id,
                Name = dish.Name,
                Type = dish.Type,
                GroupId = dish.GroupId,
                Price1 = dish.Price1,
                Price2 = dish.Price2,
                Price3 = dish.Price3,
                Price4 = dish.Price4,
                Price5 = dish.Price5,
                Order = dish.Order,
                Color = dish.Color,
                AskWeight = dish.AskWeight,
                AskCode = dish.AskCode,
                AskPrice = dish.AskPrice,
                GroupName = dish.GroupName
            };
            return result;
        }

        /// <summary>
        /// Copies the six listed modifier fields; OrderId stays unset until SaveOrder assigns it.
        /// </summary>
        public OrderDishModifiersModel DishModModelToResult(DishModifierModel dishMod)
        {
            var result = new OrderDishModifiersModel
            {
                Id = dishMod.Id,
                ModifierId = dishMod.ModifierId,
                DishId = dishMod.DishId,
                LevelNumber = dishMod.LevelNumber,
                Name = dishMod.Name,
                Price = dishMod.Price
            };
            return result;
        }

    }
}
