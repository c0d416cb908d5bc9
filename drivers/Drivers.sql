-- Creates the drivers database that DriversEntities (App.config) connects to.
CREATE DATABASE Drivers;
GO
USE Drivers;
GO
CREATE TABLE dbo.Amogus (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(100) NULL
);
GO
