global using IoC = Peltezo.Naturdata.Client.Infrastructure.IoC;
