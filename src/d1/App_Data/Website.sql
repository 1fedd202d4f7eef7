CREATE TABLE [dbo].[web] (
    [Id] INT IDENTITY (1, 1) NOT NULL PRIMARY KEY,
    [username] NVARCHAR (50) NOT NULL,
    [password] NVARCHAR (50) NOT NULL,
    [type] NVARCHAR (50) NOT NULL
);

CREATE TABLE [dbo].[portfolio] (
    [portfolioId] INT IDENTITY (1, 1) NOT NULL PRIMARY KEY,
    [desc] NVARCHAR (MAX) NOT NULL,
    [pic] NVARCHAR (MAX) NOT NULL
);
