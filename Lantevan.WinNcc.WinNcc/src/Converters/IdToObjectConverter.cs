/*
 * Looks up a single domain entity by integer id for display in a binding. The converter parameter
 * names the entity kind. A shallow query filtered on Id is sent through the client service
 * resolved from the shared Unity container, and the first match is returned. Any exception along
 * the way is logged under "Converter", and the converter then yields null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.WinNcc.Converters {
    public class IdToObjectConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            try {
                var clientService = ModelsFactory.Container.Resolve<IClientService>();

                // The bound value must be a boxed int; any other value throws here, is caught
                // below and gives null.
                var id = (int)value;
                // A null parameter throws at ToString and ends the same way.
                var datatypeStr = parameter.ToString();
                var query = new Contracts.QueryObjects.QueryObject();
                query.Filters["Id"] = id;
                query.IsDeepLoad = false;

                // Keys are matched exactly and case-sensitively; an unlisted key leaves TargetType
                // as the new QueryObject set it.
                switch (datatypeStr) {
                    case "user":
                        query.TargetType = DomainModel.User;
                        break;
                    case "coordinator":
                        query.TargetType = DomainModel.Coordinator;
                        break;
                    case "division":
                        query.TargetType = DomainModel.Division;
                        break;
                    case "workstation":
                        query.TargetType = DomainModel.Workstation;
                        break;
                    case "networkgroup":
                        query.TargetType = DomainModel.NetworkGroup;
                        break;
                }

                // FirstOrDefault returns null when no entity has that Id.
                var model = clientService.GetEntityObjectsByQuery(query)
                    .Select(res => res)
                    .FirstOrDefault();
                return model;
            } catch (Exception exception) {
                WinNccLogger.WriteError(exception, "Converter");
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
